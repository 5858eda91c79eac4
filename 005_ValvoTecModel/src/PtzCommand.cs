/*
 * PTZ commands with implicit values in declaration order, from Left 0 to StartEptzMove 47.
 * Inserting or reordering members renumbers every member after the change. The directions come
 * first (0 to 7), then zoom (8 and 9), focus (10 and 11) and iris (12 and 13), followed by the
 * preset, tour, scan, patrol and menu commands.
 */
namespace ValvoTec.Model
{
    public enum PtzCommand
    {
        Left,
        LeftDown,
        LeftUp,
        Right,
        RightDown,
        RightUp,
        Down,
        Up,
        ZoomIn,
        ZoomOut,
        FocusNear,
        FocusFar,
        IrisOpen,
        IrisClose,
        MoveToPreset,
        SetPreset,
        RemovePreset,
        PlayPtzTour,
        StopPlayPtzTour,
        AUTO_TOUR,
        AddPresetToTour,
        RemovePresetFromTour,
        REMOVE_TOUR,
        StartPanCruise,
        StopPanCruise,
        StartLineScan,
        StopLineScan,
        SetLeftBorder,
        SetRightBorder,
        StartPatrol,
        ExitPatrol,
        DeletePatrol,
        RecordPatrol,
        StopRecordPatrol,
        OpenMenu,
        CloseMenu,
        MenuConfirm,
        MenuCancel,
        MenuUp,
        MenuDown,
        MenuLeft,
        MenuRight,
        SwitchMouseSimulator,
        Switch3dPosition,
        ProportionZoomIn,
        ProportionZoomDown,
        StartFishEyeMove,
        StartEptzMove
    }
}
