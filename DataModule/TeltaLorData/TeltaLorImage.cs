namespace SimpleAcquisition.TeltaLorData
{
    /// <summary>
    /// The picture being edited: the original, its edit copy and the original as last rotated.
    /// </summary>
    public class TeltaLorImage
    {
        public string OriginImagePath { get; set; }
        public string EditImagePath { get; set; }
        public string RotatedOriginPath { get; set; }
    }
}
