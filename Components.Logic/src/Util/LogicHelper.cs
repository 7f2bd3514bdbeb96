namespace Components.Logic.Util
{
    /// <summary>
    /// Names the views compare the edited logic with.
    /// </summary>
    public static class LogicHelper
    {
        /// <summary>
        /// Modes of a binary output, as BinaryOutputViewModel.Mode holds them.
        /// </summary>
        public static class Mode
        {
            public const BinaryOutputType NONE = BinaryOutputType.NONE;
        }
    }
}
