/*
 * Fisheye view layouts with explicit values 0 to 20. Values 0 to 11 name a main, circle or
 * panoramic view and the number of secondary views around it. Values 12 to 20 follow as a separate
 * group.
 */
namespace ValvoTec.Model.Devices
{
    public enum FisheyeVisualization
    {
        /// <summary>
        /// Circle 0 is the value an unset field holds.
        /// </summary>
        Circle = 0,

        MainWithPanoramic = 1,

        DoublePanoramic = 2,

        CircleWithThreeSecondaries = 3,

        Panoramic = 4,

        LeftMainWithFourSecondaries = 5,

        MainWithEightSecondaries = 6,

        LeftCircleWithFourSecondaries = 7,

        PanoramicWithSixSecondaries = 8,

        CircleWithEightSecondaries = 9,

        LeftCircleWithTwoSecondaries = 10,

        MainwithThreeSecondaries = 11,

        // The camera display's menu names these views too.
        FisheyeSingleView = 12,
        FisheyeDualView = 13,
        FisheyeQuadView = 14,
        FisheyeSingleViewCorridor = 15,
        FisheyePanoramicWall = 16,
        FisheyeQuadViewPanoramic = 17,
        MixedWall = 18,
        FisheyeDualView180 = 19,
        FisheyeQuadView180 = 20
    }
}
