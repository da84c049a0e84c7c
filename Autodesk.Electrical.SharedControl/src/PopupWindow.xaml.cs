/*
 * A popup window shows a catalog row's symbols and actions and reports each user choice as an
 * event. It never acts on a choice itself: the subscriber inserts, browses, accepts, toggles the
 * favourite or closes the popup. Position must be set before ShowWindow. Once the content has
 * rendered, the window is moved back on screen.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Symbol popup of a catalog row: its symbols (a click inserts one), Browse, Accept, the
    /// favourite switch, the web link, the assembly details and the footprint. Every choice is
    /// handed to the grid through an event; the grid closes the popup.
    /// </summary>
    public partial class PopupWindow : Window
    {
        /// <summary>
        /// Only stored here and exposed to the window's bindings; Browse is the default of the
        /// dependency property.
        /// </summary>
        public enum Mode
        {
            Browse,
            Symbols
        }

        /// <summary>
        /// Each event has its own delegate type; only Browse, Symbol and Weblink pass an argument.
        /// </summary>
        public delegate void BrowseBtnClickHandler(BrowseCmdData data);
        public delegate void SymbolBtnClickHandler(SymbolData data);
        public delegate void EscapeKeyInputHandler();
        public delegate void AcceptBtnClickHandler();
        public delegate void AddFavBtnClickHandler();
        public delegate void RemoveFavBtnClickHandler();
        public delegate void GotoWeblinkHandler(ExecutedRoutedEventArgs e);
        public delegate void AssemblyDetailsBtnClickHandler();
        public delegate void InsertFootprintBtnClickHandler();

        public event BrowseBtnClickHandler BrowseBtnClick;
        public event SymbolBtnClickHandler SymbolBtnClick;
        public event EscapeKeyInputHandler EscapeKeyInput;
        public event AcceptBtnClickHandler AcceptBtnClick;
        public event AddFavBtnClickHandler AddFavBtnClick;
        public event RemoveFavBtnClickHandler RemoveFavBtnClick;
        public event GotoWeblinkHandler GotoWeblinkClick;
        public event AssemblyDetailsBtnClickHandler AssemblyDetailsBtnClick;
        public event InsertFootprintBtnClickHandler InsertFootprintBtnClick;

        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(Mode), typeof(PopupWindow), new PropertyMetadata(Mode.Browse));
        public static readonly DependencyProperty SymbolsProperty =
            DependencyProperty.Register("Symbols", typeof(ObservableCollection<SymbolData>), typeof(PopupWindow));
        public static readonly DependencyProperty AddedToFavoritesProperty =
            DependencyProperty.Register("AddedToFavorites", typeof(bool), typeof(PopupWindow));
        /// <summary>
        /// Defaults to 6 when a caller sets nothing.
        /// </summary>
        public static readonly DependencyProperty MaxColumnsProperty =
            DependencyProperty.Register("MaxColumns", typeof(int), typeof(PopupWindow), new PropertyMetadata(6));

        public PopupWindow()
        {
            InitializeComponent();
        }

        public Mode DisplayMode { get { return (Mode)GetValue(DisplayModeProperty); } set { SetValue(DisplayModeProperty, value); } }
        public ObservableCollection<SymbolData> Symbols { get { return (ObservableCollection<SymbolData>)GetValue(SymbolsProperty); } set { SetValue(SymbolsProperty, value); } }
        public bool AddedToFavorites { get { return (bool)GetValue(AddedToFavoritesProperty); } set { SetValue(AddedToFavoritesProperty, value); } }
        public int MaxColumns { get { return (int)GetValue(MaxColumnsProperty); } set { SetValue(MaxColumnsProperty, value); } }

        /// <summary>
        /// Desktop point the popup opens at.
        /// </summary>
        public Point Position { get; set; }

        /// <summary>
        /// Kept for the callers; the images are converted when the symbols are shown.
        /// </summary>
        public bool LoadImagesWithTimer { get; set; }

        /// <summary>
        /// Left and Top are set before Show, so the first frame appears at Position, which may
        /// still lie partly off screen.
        /// </summary>
        public void ShowWindow()
        {
            Left = Position.X;
            Top = Position.Y;
            Show();
        }

        /// <summary>
        /// Once its size is known the popup is moved back inside the screen.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // The actual size is only known after rendering, so the position correction has to
            // wait for this event.
            Util.CalculateWindowInScreenPosition(this);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape with no subscriber does nothing, because the popup does not close itself.
            if (e.Key == Key.Escape && EscapeKeyInput != null)
            {
                EscapeKeyInput();
            }
        }

        private void SymbolButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is the symbol it was bound to; a click whose
            // context is not a SymbolData is dropped.
            SymbolData symbol = ((FrameworkElement)sender).DataContext as SymbolData;
            if (symbol != null && SymbolBtnClick != null)
            {
                SymbolBtnClick(symbol);
            }
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // Each Browse click sends a newly constructed BrowseCmdData with its default values.
            BrowseBtnClick?.Invoke(new BrowseCmdData());
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            AcceptBtnClick?.Invoke();
        }

        private void AddFavButton_Click(object sender, RoutedEventArgs e)
        {
            AddFavBtnClick?.Invoke();
        }

        private void RemoveFavButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveFavBtnClick?.Invoke();
        }

        /// <summary>
        /// This is a command Executed handler, and it passes its event arguments through unchanged
        /// so the subscriber can read the command parameter.
        /// </summary>
        private void GotoWeblink(object sender, ExecutedRoutedEventArgs e)
        {
            GotoWeblinkClick?.Invoke(e);
        }

        private void AssemblyDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            AssemblyDetailsBtnClick?.Invoke();
        }

        private void InsertFootprintButton_Click(object sender, RoutedEventArgs e)
        {
            InsertFootprintBtnClick?.Invoke();
        }
    }
}
