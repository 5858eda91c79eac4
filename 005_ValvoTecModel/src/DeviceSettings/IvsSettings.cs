using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    // IVS相关配置
    public class IvsSettings : BaseDeviceSettings
    {
        #region 智能视频监测子项

        // 视频丢失
        // 检测开关
        public bool IsVideoLossDetectionEnabled { get; set; }
        // 布防时间段
        public List<Schedule> VideoLossPeriodList { get; set; }
        // 启用录像
        public bool IsVideoLossChannelRecordingEnabled { get; set; }
        // 录像通道
        public List<int> VideoLossRecordingChannelList { get; set; }
        // 录像延时
        public int VideoLossRecordingDelay { get; set; }
        // 启用联动报警
        public bool IsVideoLossAlarmEnabled { get; set; }
        // 报警通道
        public List<int> VideoLossAlarmList { get; set; }
        // 报警延时
        public int VideoLossAlarmDelay { get; set; }
        // 启用云台联动
        public bool IsVideoLossPtzEnabled { get; set; }
        // 云台控制
        public List<PtzItem> VideoLossPtzControls { get; set; }
        // 启用轮巡
        public bool IsVideoLossTourEnabled { get; set; }
        // 轮巡通道
        public List<int> VideoLossTourList { get; set; }
        // 启用抓图
        public bool IsVideoLossSnapshotEnabled { get; set; }
        // 抓图通道
        public List<int> VideoLossSnapshotList { get; set; }
        // 提示框
        public bool IsVideoLossShowMessageEnabled { get; set; }
        // 发送邮件
        public bool IsVideoLossSendEmailEnabled { get; set; }
        // 上传到中心
        public bool IsVideoLossAlarmUploadEnabled { get; set; }
        // 蜂鸣器
        public bool IsVideoLossBuzzerEnabled { get; set; }

        // 遮盖
        // 检测开关
        public bool IsCameraMaskingDetectionEnabled { get; set; }
        // 布放时间段
        public List<Schedule> CameraMaskingPeriodList { get; set; }
        // 灵敏度
        public int CameraMaskingSensitivity { get; set; }

        // 启用录像
        public bool IsCameraMaskingChannelRecordingEnabled { get; set; }
        // 录像通道
        public List<int> CameraMaskingRecordingChannelList { get; set; }
        // 录像延时
        public int CameraMaskingRecordingDelay { get; set; }
        // 启用报警
        public bool IsCameraMaskingAlarmEnabled { get; set; }
        // 报警通道
        public List<int> CameraMaskingAlarmList { get; set; }
        // 报警延时
        public int CameraMaskingAlarmDelay { get; set; }
        // 启用云台联动
        public bool IsCameraMaskingPtzEnabled { get; set; }
        // 云台控制
        public List<PtzItem> CameraMaskingPtzControls { get; set; }
        // 启用轮巡
        public bool IsCameraMaskingTourEnabled { get; set; }
        // 轮巡通道
        public List<int> CameraMaskingTourList { get; set; }
        // 启用抓图
        public bool IsCameraMaskingSnapshotEnabled { get; set; }
        // 抓图通道
        public List<int> CameraMaskingSnapshotList { get; set; }
        // 提示框
        public bool IsCameraMaskingShowMessageEnabled { get; set; }
        // 发送邮件
        public bool IsCameraMaskingSendEmailEnabled { get; set; }
        // 上传到中心
        public bool IsCameraMaskingAlarmUploadEnabled { get; set; }
        // 蜂鸣器
        public bool IsCameraMaskingBuzzerEnabled { get; set; }

        // 移动侦测
        // 检测开关
        public bool IsMotionDetectionEnabled { get; set; }
        // 布放时间段
        public List<Schedule> MotionDetectionPeriodList { get; set; }
        // 灵敏度
        public int MotionDetectionSensitivity { get; set; }
        // 防抖
        public int MotionDetectionAntiDither { get; set; }
        // 列数
        public int MotionRegionColumns { get; set; }
        // 行数
        public int MotionRegionRows { get; set; }
        // 检测区域
        public List<MotionRegion> MotionRegion { get; set; }
        // 启用录像
        public bool IsMotionDetectionChannelRecordingEnabled { get; set; }
        // 录像通道
        public List<int> MotionDetectionRecordingChannelList { get; set; }
        // 录像延时
        public int MotionDetectionRecordingDelay { get; set; }
        // 启用报警
        public bool IsMotionDetectionAlarmEnabled { get; set; }
        // 报警通道
        public List<int> MotionDetectionAlarmList { get; set; }
        // 报警延时
        public int MotionDetectionAlarmDelay { get; set; }
        // 启用云台联动
        public bool IsMotionDetectionPtzEnabled { get; set; }
        // 云台控制
        public List<PtzItem> MotionDetectionPtzControls { get; set; }
        // 启用轮巡
        public bool IsMotionDetectionTourEnabled { get; set; }
        // 轮巡通道
        public List<int> MotionDetectionTourList { get; set; }
        // 启用抓图
        public bool IsMotionDetectionSnapshotEnabled { get; set; }
        // 抓图通道
        public List<int> MotionDetectionSnapshotList { get; set; }
        // 提示框
        public bool IsMotionDetectionShowMessageEnabled { get; set; }
        // 发送邮件
        public bool IsMotionDetectionSendEmailEnabled { get; set; }
        // 上传到中心
        public bool IsMotionDetectionAlarmUploadEnabled { get; set; }
        // 蜂鸣器
        public bool IsMotionDetectionBuzzerEnabled { get; set; }
        #endregion

        #region 语音检测
        // 异常音频检测
        public bool IsAbnormalityDetectionEnabled { get; set; }
        // 音量突变
        public bool IsMutationEnabled { get; set; }
        // 灵敏度
        public int Sensibility { get; set; }
        // 检测阈值
        public int MutationThreshold { get; set; }

        // 布放时间段
        public List<Schedule> AudioPeriodList { get; set; }
        // 防抖
        public int AudioAntiDither { get; set; }
        // 启用录像
        public bool IsAudioChannelEnabled { get; set; }
        // 录像通道
        public List<int> AudioChannelList { get; set; }
        // 录像延时
        public int AudioChannelDelay { get; set; }
        // 启用报警
        public bool IsAudioAlarmEnabled { get; set; }
        // 报警通道
        public List<int> AudioAlarmList { get; set; }
        // 报警延时
        public int AudioAlarmDelay { get; set; }
        // 启用云台联动
        public bool IsAudioPtzEnabled { get; set; }
        // 云台控制
        public List<PtzItem> AudioPtzList { get; set; }
        // 启用轮巡
        public bool IsAudioTourEnabled { get; set; }
        // 轮巡通道
        public List<int> AudioTourList { get; set; }
        // 启用抓图
        public bool IsAudioPhotoEnabled { get; set; }
        // 抓图通道
        public List<int> AudioPhotoList { get; set; }
        // 提示框
        public bool IsAudioShowMessageEnabled { get; set; }
        // 发送邮件
        public bool IsAudioSendEmailEnabled { get; set; }
        // 上传到中心
        public bool IsAudioAlarmUploadEnabled { get; set; }
        // 蜂鸣器
        public bool IsAudioBuzzerEnabled { get; set; }
        // 发送短信
        public bool IsAudioSmsEnabled { get; set; }
        #endregion

        #region 多目标属性分析
        // 人脸检测
        public bool IsFacialDetectionEnabled { get; set; }
        // 检测时间段
        public List<Schedule> FacialPeriodList { get; set; }
        // 防抖
        public int FacialAntiDither { get; set; }
        // 人脸优化
        public bool IsFacialEnhancementEnabled { get; set; }
        // 启用录像
        public bool IsFacialChannelEnabled { get; set; }
        // 录像通道
        public List<int> FacialChannelList { get; set; }
        // 录像延时
        public int FacialChannelDelay { get; set; }
        // 启用报警
        public bool IsFacialAlarmEnabled { get; set; }
        // 报警通道
        public List<int> FacialAlarmList { get; set; }
        // 报警延时
        public int FacialAlarmDelay { get; set; }
        // 启用云台联动
        public bool IsFacialPtzEnabled { get; set; }
        // 云台控制
        public List<PtzItem> FacialPtzList { get; set; }
        // 启用轮巡
        public bool IsFacialTourEnabled { get; set; }
        // 轮巡通道
        public List<int> FacialTourList { get; set; }
        // 启用抓图
        public bool IsFacialPhotoEnabled { get; set; }
        // 抓图通道
        public List<int> FacialPhotoList { get; set; }
        // 提示框
        public bool IsFacialShowMessageEnabled { get; set; }
        // 发送邮件
        public bool IsFacialSendEmailEnabled { get; set; }
        // 上传到中心
        public bool IsFacialAlarmUploadEnabled { get; set; }
        // 蜂鸣器
        public bool IsFacialBuzzerEnabled { get; set; }
        // 发送短信
        public bool IsFacialSmsEnabled { get; set; }
        #endregion

    }
}
