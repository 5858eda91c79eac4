/*
 * Defines payload classes passed with application events; each stores its constructor arguments in
 * public properties and does no other work. Several pair a changed model object (an alarm, alarm
 * log, device, map or user, or any type through EntityChangedEventArgs<T>) with a
 * DataOperationType. Others carry alarm, license-plate, device-message, stream, remote-device,
 * tab, account and video details. Some derive from EventArgs and some are plain classes.
 */
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.LiveEvents;
using System;
using System.Collections.Generic;

namespace ValvoTec.Core.Events
{
    public class ChannelStreamChangedEventArgs
    {
        public StreamType StreamType { get; set; }

        public ChannelStreamChangedEventArgs(StreamType streamType)
        {
            StreamType = streamType;
        }
    }
    /// <summary>
    /// The generic form of the entity-plus-operation pattern that the typed classes below also
    /// follow; T is unconstrained, so any type can be the entity.
    /// </summary>
    public class EntityChangedEventArgs<T>
    {
        public T Entity { get; set; }

        public DataOperationType DataOperationType { get; set; }

        public EntityChangedEventArgs(T entity, DataOperationType type)
        {
            Entity = entity;
            DataOperationType = type;
        }
    }
    public class LPREventArgs
    {
        public LPREvent LPREvent { get; set; }
        /// <summary>
        /// ChannelNumber is a long here but an int in AlarmEventArgs.
        /// </summary>
        public long ChannelNumber { get; set; }
        public AlarmType AlarmType { get; set; }
        public RectangleProperties PlateRect { get; set; }
        public byte[] GlobalPictureBArray { get; set; }
        public uint FileLenth { get; set; }
        public uint Offset { get; set; }
        /// <summary>
        /// Only lprEvent, alarmType and plateRect are required; the channel, picture bytes,
        /// FileLenth and Offset default to 0 or null, so a caller that passes no picture leaves
        /// GlobalPictureBArray null.
        /// </summary>
        public LPREventArgs(LPREvent lprEvent, AlarmType alarmType, RectangleProperties plateRect, long channelNumber = 0,
                byte[] globalPictureBArray = null, uint filelength = 0, uint offset = 0)
        {
            AlarmType = alarmType;
            LPREvent = lprEvent;
            PlateRect = plateRect;
            ChannelNumber = channelNumber;
            GlobalPictureBArray = globalPictureBArray;
            FileLenth = filelength;
            Offset = offset;
        }
    }
    public class AlarmEventArgs
    {
        public bool IsActive { get; set; }
        public Device Device { get; set; }
        public int ChannelNumber { get; set; }
        public AlarmType AlarmType { get; set; }
        public bool HasDuration { get; set; }
        /// <summary>
        /// Only the constructor sets TriggerDate; it stays null when no triggerDate is passed.
        /// </summary>
        public DateTime? TriggerDate { get; private set; }
        public String FaceGroupId { get; set; }
        public long AlarmId { get; set; }
        /// <summary>
        /// Defaults are channel 0, hasDuration true, no trigger date, no face group and alarm id 0.
        /// </summary>
        public AlarmEventArgs(bool active, Device device, AlarmType alarmType, int channelNumber = 0, bool hasDuration = true, DateTime? triggerDate = null, string faceGroupId = null, long alarmId = 0)
        {
            IsActive = active;
            AlarmType = alarmType;
            Device = device;
            ChannelNumber = channelNumber;
            HasDuration = hasDuration;
            TriggerDate = triggerDate;
            FaceGroupId = faceGroupId;
            AlarmId = alarmId;
        }
    }
    public class AlarmLogsChangedEventArgs
    {
        public AlarmLog AlarmLog { get; set; }
        public DataOperationType DataOperationType { get; set; }
        public AlarmLogsChangedEventArgs(AlarmLog alarmLog, DataOperationType type)
        {
            AlarmLog = alarmLog;
            DataOperationType = type;
        }
    }
    public class AlarmsChangedEventArgs
    {
        public Alarm Alarm { get; set; }
        public DataOperationType DataOperationType { get; set; }
        public AlarmsChangedEventArgs(Alarm alarm, DataOperationType type)
        {
            Alarm = alarm;
            DataOperationType = type;
        }
    }
    public class AlarmTriggeredArgs
    {
        public long AlarmId { get; set; }
        public AlarmType AlarmType { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Copies Id and Type out of alarm at construction, so alarm must not be null, and later
        /// edits to it are not reflected here.
        /// </summary>
        public AlarmTriggeredArgs(Alarm alarm, bool isActive)
        {
            AlarmId = alarm.Id;
            AlarmType = alarm.Type;
            IsActive = isActive;
        }
    }
    public class DeviceMessageEventArgs
    {
        public Channel Channel { get; set; }

        public DeviceMessageType DeviceMessageType { get; set; }
        public DeviceMessageEventArgs(Channel channel, DeviceMessageType type)
        {
            Channel = channel;
            DeviceMessageType = type;
        }
    }
    public class DevicesChangedEventArgs
    {
        public Device Device { get; set; }

        public DataOperationType DataOperationType { get; set; }
        /// <summary>
        /// Stays 0 when the caller passes no connection start value.
        /// </summary>
        public long StartDeviceConnectionTimeStamp { get; set; }
        public DevicesChangedEventArgs(Device device, DataOperationType type, long startDeviceConnectionTimeStamp = 0)
        {
            Device = device;
            DataOperationType = type;
            StartDeviceConnectionTimeStamp = startDeviceConnectionTimeStamp;
        }
    }
    public class IdEventArgs
    {
        public long Id { get; set; }

        public IdEventArgs(long id)
        {
            Id = id;
        }
    }
    public class LayoutChangedEventArgs : EventArgs
    {
        public object Model { get; set; }

        /// <summary>
        /// Type travels with the untyped Model so a handler can check what kind of object changed
        /// before casting it.
        /// </summary>
        public Type Type { get; set; }
        public DataOperationType DataOperationType { get; set; }
        public LayoutChangedEventArgs(object model, Type type, DataOperationType operationType)
        {
            Model = model;
            Type = type;
            DataOperationType = operationType;
        }
    }
    public class MapChangedEventArgs : EventArgs
    {
        public Map Map { get; set; }

        public DataOperationType DataOperationType { get; set; }

        public MapChangedEventArgs(Map map, DataOperationType type)
        {
            Map = map;
            DataOperationType = type;
        }
    }
    public class RemoteDeviceEventArgs
    {
        public Device Device { get; set; }
        /// <summary>
        /// The list reference is stored as given, so later changes to that list are visible through
        /// this property.
        /// </summary>
        public List<RemoteDevice> RemoteDevices { get; set; }
        public RemoteDeviceEventArgs(Device device, List<RemoteDevice> remoteDevices)
        {
            Device = device;
            RemoteDevices = remoteDevices;
        }
    }
    public class TabChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both are untyped objects; the constructor takes enter first and exit second.
        /// </summary>
        public object Enter { get; set; }

        public object Exit { get; set; }
        public TabChangedEventArgs(object enter, object exit)
        {
            Enter = enter;
            Exit = exit;
        }
    }
    public class UniqueAccountFeedbackChangedArgs : EventArgs
    {
        public UniqueAccountFeedback FeedbackStatus { get; set; }

        public UniqueAccountFeedbackChangedArgs(UniqueAccountFeedback feedbackStatus)
        {
            FeedbackStatus = feedbackStatus;
        }
    }
    public class UniqueAccountStatusChangeEventArgs : EventArgs
    {
        public UniqueAccountConnectionStatus Status { get; set; }

        public UniqueAccountStatusChangeEventArgs(UniqueAccountConnectionStatus status)
        {
            Status = status;
        }
    }
    public class UserChangedEventArgs : EventArgs
    {
        public User User { get; set; }

        public DataOperationType DataOperationType { get; set; }

        public UserChangedEventArgs(User user, DataOperationType type)
        {
            User = user;
            DataOperationType = type;
        }
    }
    public class VideoChangedArgs : EventArgs
    {
        public Video Video { get; set; }

        public VideoChangedType VideoChangedType { get; set; }

        /// <summary>
        /// Omitting type records the change as VideoChangedType.Changed.
        /// </summary>
        public VideoChangedArgs(Video video, VideoChangedType type = VideoChangedType.Changed)
        {
            Video = video;
            VideoChangedType = type;
        }
    }
}
