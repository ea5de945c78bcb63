namespace DataModule
{
    public static class DataUtility
    {
        /// <summary>
        /// The pen width of an overlay line for the chosen thickness.
        /// </summary>
        public static double GetThicknessValue(LineThicknessType type)
        {
            switch (type)
            {
                case LineThicknessType.Default:
                default:
                    return 2d;
            }
        }
    }
}
