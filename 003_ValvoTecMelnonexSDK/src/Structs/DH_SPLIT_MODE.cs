namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 显示模式
    /// </summary>
    public enum DH_SPLIT_MODE
    {
        /// <summary>
        /// For plain split modes the value equals the pane count. Picture-in-picture, free and
        /// composite modes use the 1000s, 2000 and the 3000s.
        /// </summary>
        DH_SPLIT_1 = 1,//         显示一画面
        DH_SPLIT_2 = 2,//          显示二画面
        DH_SPLIT_4 = 4,//          显示四画面
        DH_SPLIT_6 = 6,// 显示六画面
        DH_SPLIT_8 = 8,//          显示八画面
        DH_SPLIT_9 = 9,//          显示九画面
        DH_SPLIT_12 = 12,//        显示十二画面
        DH_SPLIT_16 = 16,//        显示十六画面
        DH_SPLIT_20 = 20,//显示二十画面
        DH_SPLIT_25 = 25,//显示二十五画面
        DH_SPLIT_36 = 36,//        显示三十六画面
        DH_SPLIT_64 = 64,//显示64画面
        DH_SPLIT_144 = 144,// 显示144画面
        DH_PIP_1 = 1001,//         画中画1画面模式
        DH_PIP_3 = 1003,//         画中画3画面模式
        DH_SPLIT_FREE = 2000,//自由划分模式"自由划分模式"即表示画面数总和为9>=256,区域内排列为矩阵
        DH_COMPOSITE_SPLIT_1 = 3001,//合成通道显示模式，1画面（使用此模式解码合成通道，可实现大小流，多通道合并成1路流解码）
        DH_COMPOSITE_SPLIT_4 = 3004,//合成通道显示模式，4画面（使用此模式解码合成通道，可实现大小流，多通道合并成1路流解码
        /// <summary>
        /// Both three-pane modes use 10 and 11; 3 is not a member.
        /// </summary>
        DH_SPLIT_3 = 10,//3画面
        DH_SPLIT_3B = 11,//3画面
    }
}
