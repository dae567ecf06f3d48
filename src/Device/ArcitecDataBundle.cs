/*
 * Pairs one attribute's description with a string value that starts empty and can be reassigned.
 */
namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
    class ArcitecDataBundle
    {
        public string Value;
        public readonly ArcitecDataInfo DataInfo;

        public ArcitecDataBundle(ArcitecDataInfo dataInfo)
        {
            Value = string.Empty;
            DataInfo = dataInfo;
        }
    }
}
