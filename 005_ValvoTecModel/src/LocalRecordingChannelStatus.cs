using ValvoTec.Model;

namespace ValvoTec.Model
{
    /// <summary>
    /// Informações sobre o status de um canal de gravação local.
    /// </summary>
    public class LocalRecordingChannelStatus
    {
        /// <summary>
        /// Id do canal.
        /// </summary>
        public long ChannelId { get; set; }

        /// <summary>
        /// Nome do dispositivo.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Nome do canal.
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// Canal é extra.
        /// </summary>
        public bool IsExtra { get; set; }

        /// <summary>
        /// Canal está gravando normalmente.
        /// </summary>
        public bool IsRecording { get; set; }

        /// <summary>
        /// Canal está online.
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// Ultimo tipo de gravação (normal, alarme, etc) usado.
        /// </summary>
        public PeriodType? PeriodType { get; set; }

        /// <summary>
        /// Canal tem agendamento no dia corrente.
        /// </summary>
        public bool HasScheduleNow { get; set; }

        /// <summary>
        /// Canal está parado.
        /// </summary>
        public bool IsWaiting { get; set; }
    }
}
