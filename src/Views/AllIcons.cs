namespace RallaTec.Views
{
    /// <summary>
    /// Font Awesome glyphs that XAML takes with x:Static; they are drawn with the
    /// FontAwesomeSolid font.
    /// </summary>
    public static class AllIcons
    {
        /// <summary>
        /// angle-left, the back arrow the other pages write as &amp;#xf104;.
        /// </summary>
        public const string BackAwesomeIcon = "\uf104";
    }
}
