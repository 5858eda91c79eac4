namespace ValvoTec.Model
{
    /// <summary>
    /// PTZ commands. Values are implicit from 0 in this order, so inserting a member shifts all
    /// that follow; add new commands at the end. The list covers movement, lens, preset, tour,
    /// scan, pattern and menu control.
    /// </summary>
    public enum PtzCommand
    {
        LEFT,
        LEFTDOWN,
        LEFTUP,
        RIGHT,
        RIGHTDOWN,
        RIGHTUP,
        DOWN,
        UP,
        ZOOM_IN,
        ZOOM_OUT,
        FOCUS_IN,
        FOCUS_OUT,
        OPEN_IRIS,
        CLOSE_IRIS,
        MOVE_TO_PRESET,
        SET_PRESET,
        REMOVE_POINT,
        START_TOUR,
        STOP_TOUR,
        AUTO_TOUR,
        ADD_PRESET_TO_TOUR,
        REMOVE_PRESET_FROM_TOUR,
        REMOVE_TOUR,
        START_PANORAMIC_VIEW,
        STOP_PANORAMIC_VIEW,
        START_SCAN,
        STOP_SCAN,
        SET_LEFT_SCAN_BORDER,
        SET_RIGHT_SCAN_BORDER,
        START_PATTERN,
        STOP_PATTERN,
        DELETE_PATTERN,
        START_RECORDING_PATTERN,
        STOP_RECORDING_PATTERN,
        OPEN_MENU,
        CLOSE_MENU,
        MENU_CONFIRMATION,
        MENU_CANCEL,
        MENU_UP,
        MENU_DOWN,
        MENU_LEFT,
        MENU_RIGHT,
        MOUSE_SIMULATOR,
        MOUSE_3D_POSITION,
        FAST_GO_TO,
        RESET_FAST_GO_TO
    }
}
