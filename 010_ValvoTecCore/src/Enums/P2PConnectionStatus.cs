namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// Every failure is negative, zero means connecting and one means connected. A check for "&gt;
    /// 0" therefore means connected.
    /// </summary>
    public enum P2PConnectionStatus
    {
        AuthFailed = -5,
        DeviceOffline = -4, // 장치 연결 끊김
        ConnectionInterrupted = -3, // 회선 장애
        ConnectionFailed = -2, // 연결 실패
        PortNotFound = -1,
        Connecting = 0, // 연결 건설
        Connected = 1, // 연결 설정
    }
}
