/*
 * Immutable-by-convention pairing of an alarm type with its group, display description and icon.
 * It is filled once through the constructor.
 */
namespace ValvoTec.Model.Alarms
{
    public class AlarmDescription
    {
        public AlarmGroupType GroupType { get; set; }

        public AlarmType Type { get; set; }

        public string Description { get; set; }

        public string Icon { get; set; }

        public AlarmDescription(AlarmGroupType groupType, AlarmType _type, string _description, string _icon)
        {
            this.GroupType = groupType;
            this.Type = _type;
            this.Description = _description;
            this.Icon = _icon;
        }
    }
}
