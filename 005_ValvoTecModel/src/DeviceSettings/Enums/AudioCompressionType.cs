namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Members up to G7221 count up from 0; ADPCM jumps to 21 and MP3 follows as 22.
    /// </summary>
    public enum AudioCompressionType
    {
        Default,
        PCM,
        G711a,
        AMR,
        G711u,
        G726,
        G723_53,
        G723_63,
        AAC,
        OGG,
        G729,
        MPEG2,
        MPEG2_Layer2,
        G7221,
        ADPCM = 21,
        MP3
    }
}
