/*
 * Lists intelligent scene kinds; only UNKNOW is given a value, so every later member takes one
 * more than the member before it.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    // 智能场景
    public enum EM_SCENE_TYPE
    {
        EM_SCENE_UNKNOW = 0,                //未知场景
        /// <summary>
        /// NORMAL takes value 1, so each member's value is the number in its trailing comment plus
        /// one; for example GATE, commented 15, has value 16, and HIGHWAY, commented 20, has value
        /// 21.
        /// </summary>
        EM_SCENE_NORMAL,                    //0. 普通
        EM_SCENE_TRAFFIC,                   //1. 交通
        EM_SCENE_TRAFFIC_PATROL,            //2. 交通巡检
        EM_SCENE_FACEDETECTION,             //3. 人脸检测
        EM_SCENE_ATM,                       //4. ATM
        EM_SCENE_INDOOR,                    //5. 室内
        EM_SCENE_FACERECOGNITION,           //6. 人脸识别
        EM_SCENE_PRISON,                    //7. 看守所
        EM_SCENE_NUMBERSTAT,                //8. 数量统计
        EM_SCENE_HEAT_MAP,                  //9. 热度图
        EM_SCENE_VIDEODIAGNOSIS,            //10.诊断分析
        EM_SCENE_VEHICLEANALYSE,            //11.车辆分析
        EM_SCENE_COURSERECORD,              //12.精品课录播
        EM_SCENE_VEHICLE,                   //13.车辆识别
        EM_SCENE_STANDUPDETECTION,          //14.起立人数检测
        EM_SCENE_GATE,                      //15.门禁
        EM_SCENE_SDFACEDETECTION,           //16.人脸检测(SD系列)
        EM_SCENE_HEAT_MAP_PLAN,             //17.热度图(全景鱼眼)
        EM_SCENE_NUMBERSTAT_PLAN,           //18.数量统计(全景鱼眼)
        EM_SCENE_ATMFD,                     //19.人脸检测(ATM专用)
        EM_SCENE_HIGHWAY,                   //20.高速交通
        EM_SCENE_CITY,                      //21.城市交通
        EM_SCENE_LETRACK,                   //22.电子导轨
        EM_SCENE_SCR,                       //23.会议摄像机
        EM_SCENE_STEREO_VISION,             //24.立体视觉
        EM_SCENE_HUMANDETECT,               //25.人体属性检测
        EM_SCENE_FACEANALYSIS,              //26.重点人脸分析
        EM_SCENE_XRAY_DETECTION,            //27.X光机
        EM_SCENE_STEREO_NUMBER,             //28.立体视觉(昼夜客流量统计)
        EM_SCENE_CROWD_DISTRI_MAP,          //29.人群分布图(全景鱼眼)
        EM_SCENE_OBJECTDETECT,              //30.物体算法检测
        EM_SCENE_FACEATTRIBUTE,             //31.人脸特征识别
        EM_SCENE_FACECOMPARE,               //32.人脸比对
        EM_SCENE_STEREO_BEHAVIOR,           //33.立体视觉(客流行为分析)
        EM_SCENE_INTELLICITYMANAGER,        //34.智慧城管
        /// <summary>
        /// PROTECTIVECABIN is the last member, with value 36; inserting a member anywhere above it
        /// shifts the value of every member after the insertion point, so stored or exchanged
        /// numbers keep their meaning only if new scenes are added at the end.
        /// </summary>
        EM_SCENE_PROTECTIVECABIN,           //35.智慧岗亭
    }
}
