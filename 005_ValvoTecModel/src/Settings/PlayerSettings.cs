/*
 * Video decoder and renderer choices, with NOTSET as 0 in each.
 */
namespace ValvoTec.Model.Settings
{
    public enum DecodeType
    {
        DECODE_NOTSET,
        DECODE_SW,
        DECODE_HW,
        DECODE_HW_FAST,
        DECODE_MSDK,
        DECODE_HW_FAST_D3D11
    }

    public enum RenderType
    {
        RENDER_NOTSET,
        RENDER_GDI,
        /// <summary>
        /// An alias shares its target's value, so GDI and X11 are 1, DDRAW and OPENGL 2, D3D and
        /// D3D9 3, WGL 4, D3D11 5.
        /// </summary>
        RENDER_X11 = RENDER_GDI,
        RENDER_DDRAW,
        RENDER_OPENGL = RENDER_DDRAW,
        RENDER_D3D,
        RENDER_D3D9 = RENDER_D3D,
        RENDER_WGL,
        RENDER_D3D11,
    }
}
