namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class BrowserGridTemplateSelector
    {
        /// <summary>
        /// The grid value a surf starts from; the host reads it as SurfEventArgs.SurfType.
        /// </summary>
        public enum GridType
        {
            TAG,
            TERMINAL_STRIP,
            WIRE_NO
        }
    }
}
