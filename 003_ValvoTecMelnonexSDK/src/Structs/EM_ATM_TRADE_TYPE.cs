namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 0 stands for all types rather than one trade; 8 covers any type not listed.
    /// </summary>
    public enum EM_ATM_TRADE_TYPE
    {
        ATM_TRADE_ALL = 0,          // 全部
        ATM_TRADE_ENQUIRY = 1,      // 查询
        ATM_TRADE_WITHDRAW = 2,     // 取款
        ATM_TRADE_MODIFY_PASSWORD = 3,  // 修改密码
        ATM_TRADE_TRANSFER = 4,     // 转账
        ATM_TRADE_DEPOSIT = 5,      // 存款
        ATM_TRADE_CARDLESS_ENQUIRY = 6, //无卡查询
        ATM_TRADE_CARDLESS_DEPOSIT = 7, //无卡存款
        ATM_TRADE_OTHER = 8,        // 其他
    }
}
