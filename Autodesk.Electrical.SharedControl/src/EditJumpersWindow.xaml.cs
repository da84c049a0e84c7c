/*
 * Runs a dialog for grouping terminal levels into jumpers; each jumper is two or more levels,
 * drawn as markers joined by a line over a column of a level grid. The constructor creates up to
 * 99 numbered levels. Window_Loaded strips the maximize and minimize buttons and parses the
 * incoming string, with jumpers split by ';' and levels by ',', discarding out-of-range levels.
 * After loading, DataGrid_LayoutUpdated repositions markers and lines on every layout pass. The
 * add and delete commands edit the jumper list, merging jumpers that share selected levels and
 * keeping the list sorted by lowest level; OK serializes the list into JumpersRawData.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Autodesk.Electrical.SharedControl
{
    public partial class EditJumpersWindow : Window
    {
        /// <summary>
        /// One grid row: its one-based level number, its second-column cell once bound, and a
        /// marker that stays hidden until layout places it and lets clicks pass through to the
        /// grid.
        /// </summary>
        class JumperLevel
        {
            int _index;
            Rectangle _connectionPt = new Rectangle();
            DataGridCell _cell;

            public JumperLevel()
            {
                _connectionPt.Fill = Brushes.Black;
                _connectionPt.Visibility = Visibility.Hidden;
                _connectionPt.IsHitTestVisible = false;
            }

            public int Index
            {
                get { return _index; }
                set { _index = value; }
            }

            public Rectangle ConnectionPoint
            {
                get { return _connectionPt; }
            }

            /// <summary>
            /// Null is ignored, so a bound cell is never cleared. The marker is sized to a third of
            /// the cell's size at assignment and is not resized later; for example, a 60x30 cell
            /// gives a 20x10 marker.
            /// </summary>
            public DataGridCell Cell
            {
                get { return _cell; }
                set
                {
                    if (value == null)
                    {
                        return;
                    }

                    _cell = value;
                    _connectionPt.Width = _cell.ActualWidth/3.0;
                    _connectionPt.Height = _cell.ActualHeight/3.0;
                }
            }
        }

        /// <summary>
        /// A set of one-based level numbers, kept sorted and free of duplicates by AddLevelIndices,
        /// plus the line drawn across them. Because it implements IEquatable, List.Contains and
        /// List.Remove on jumpers compare level lists, not references.
        /// </summary>
        class Jumper : IComparable<Jumper>, IEquatable<Jumper>
        {
            const char _level_seperator = ',';
            List<int> _level_indices = new List<int>();
            Line _connection_line = new Line();

            /// <summary>
            /// Keeps only all-digit tokens, so "1,3,x,-2,5" gives 1, 3, 5, and returns null when
            /// fewer than two remain. Duplicates pass this count: "1,1" yields a one-level jumper,
            /// which Window_Loaded then rejects. An all-digit token too large for int makes
            /// Convert.ToInt32 throw.
            /// </summary>
            public static Jumper FromString(string jumperRawData)
            {
                if (string.IsNullOrEmpty(jumperRawData))
                {
                    return null;
                }

                List<int> tempLevelIndicies = new List<int>();
                string[] levels = jumperRawData.Split(new char[] {_level_seperator},
                                                      StringSplitOptions.RemoveEmptyEntries);
                foreach (string level in levels)
                {
                    //check to make sure level is valid number otherwise do not convert it
                    bool isNum = true;
                    foreach (char digit in level)
                    {
                        if (!char.IsDigit(digit))
                        {
                            isNum = false;
                            break;
                        }
                    }
                    if (isNum)
                    {
                        tempLevelIndicies.Add(Convert.ToInt32(level));
                    }
                }
                if (tempLevelIndicies.Count < 2)
                {
                    return null;
                }

                Jumper jumper = new Jumper();
                jumper.AddLevelIndices(tempLevelIndicies);

                return jumper;
            }

            public Jumper()
            {
                _connection_line.Stroke = Brushes.Black;
                _connection_line.IsHitTestVisible = false;
            }

            public List<int> LevelIndecis
            {
                get { return _level_indices; }
            }

            public Line ConnectionLine
            {
                get { return _connection_line; }
            }

            /// <summary>
            /// Merges without duplicates and re-sorts, e.g. [3,5] plus [1,5] gives [1,3,5]. Null or
            /// empty input changes nothing.
            /// </summary>
            public void AddLevelIndices(List<int> levelIndices)
            {
                if (levelIndices == null || levelIndices.Count < 1)
                {
                    return;
                }

                foreach (int index in levelIndices)
                {
                    if (!_level_indices.Contains(index))
                    {
                        _level_indices.Add(index);
                    }
                }

                _level_indices.Sort();
            }

            public override string ToString()
            {
                if (_level_indices.Count <= 0)
                {
                    return null;
                }

                string result = string.Empty;
                foreach (int index in _level_indices)
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += _level_seperator;
                    }
                    result += index.ToString();
                }
                return result;
            }

            #region IComparable<Jumper> Members

            /// <summary>
            /// Orders by lowest level only, so two jumpers starting at the same level compare
            /// equal. Both lists are sorted in place first, and a null or empty jumper throws.
            /// </summary>
            public int CompareTo(Jumper otherJumper)
            {
                if (otherJumper == null)
                {
                    throw new ArgumentException();
                }

                if (this == otherJumper)
                {
                    return 0;
                }

                if (0 >= _level_indices.Count ||
                    0 >= otherJumper._level_indices.Count)
                {
                    throw new ArgumentException();
                }

                _level_indices.Sort();
                otherJumper._level_indices.Sort();

                int firstIndex = _level_indices[0];
                int secondIndex = otherJumper._level_indices[0];
                if (firstIndex > secondIndex)
                {
                    return 1;
                }
                else if (firstIndex < secondIndex)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }

            #endregion

            #region IEquatable<Jumper> Members

            /// <summary>
            /// Compares element by element, which matches equal sets because both lists are kept
            /// sorted.
            /// </summary>
            public bool Equals(Jumper other)
            {
                if (LevelIndecis.Count == other.LevelIndecis.Count)
                {
                    for (int index = 0; index < LevelIndecis.Count; ++index)
                    {
                        if (LevelIndecis[index] != other.LevelIndecis[index])
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }

            #endregion
        }

        const int _max_num_of_levels = 99;
        const char _jumper_seperator = ';';
        const int _gwl_style = Win32Interop.GWL_STYLE;
        const uint _ws_maximizebox = Win32Interop.WS_MAXIMIZEBOX;
        const uint _ws_minimizebox = Win32Interop.WS_MINIMIZEBOX;

        /// <summary>
        /// Entry i holds level i + 1, so every level number is turned into a list index by
        /// subtracting one.
        /// </summary>
        List<JumperLevel> _levels = new List<JumperLevel>();
        List<Jumper> _jumpers = new List<Jumper>();
        /// <summary>
        /// Keeps DataGrid_LayoutUpdated idle until Window_Loaded has bound cells and parsed
        /// jumpers.
        /// </summary>
        bool _loaded;
        /// <summary>
        /// Holds the input string until OK replaces it with the edited list. Cancel leaves it as
        /// passed in.
        /// </summary>
        string _jumpers_raw_data = null;

        public EditJumpersWindow(int numOfLevels, string jumpersRawData)
        {
            _jumpers_raw_data = jumpersRawData;

            InitializeComponent();

            if(numOfLevels > _max_num_of_levels)
            {
                numOfLevels = _max_num_of_levels;
            }

            for (int index = 0; index < numOfLevels; ++index)
            {
                JumperLevel aLevel = new JumperLevel();
                aLevel.Index = index + 1;
                _levels.Add(aLevel);
            }

            dg_levels.DataContext = _levels;
        }

        public string JumpersRawData
        {
            get { return _jumpers_raw_data; }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle exists once the window is loaded. Clearing both style bits removes the
            // maximize and minimize buttons.
            IntPtr hWindow = new WindowInteropHelper(this).Handle;
            uint intStyle = (uint)Win32Interop.GetWindowLong(hWindow, _gwl_style);
            intStyle &= ~_ws_maximizebox;
            intStyle &= ~_ws_minimizebox;
            Win32Interop.SetWindowLong(hWindow, _gwl_style, (int)intStyle);

            for (int index = 0; index < _levels.Count; ++index)
            {
                // Containers exist only for generated rows, so levels beyond the virtualized view
                // get no cell and no marker here; the layout pass binds them once generated.
                EnsureCell(index);
            }

            //Place Data to UI
            if (!string.IsNullOrEmpty(_jumpers_raw_data))
            {
                // Split keeps empty entries, such as the middle one in "1,2;;3,4", and FromString
                // returns null for them.
                string[] jumpers = _jumpers_raw_data.Split(_jumper_seperator);
                foreach (string jumper in jumpers)
                {
                    Jumper j = Jumper.FromString(jumper);
                    if (j != null)
                    {
                        //Remove invalid level indecis
                        for (int index = j.LevelIndecis.Count - 1; index >= 0; --index)
                        {
                            // The loop walks backwards so RemoveAt does not shift unvisited
                            // entries. With 10 levels, "2,5,12" keeps 2 and 5, while "5,12" keeps
                            // only 5 and is rejected below.
                            if (j.LevelIndecis[index] < 1 || j.LevelIndecis[index] > _levels.Count)
                            {
                                j.LevelIndecis.RemoveAt(index);
                            }
                        }

                        // Contains compares level lists, so "1,2;1,2" adds one jumper, while
                        // overlapping jumpers such as "1,2;2,3" are both kept.
                        if (j.LevelIndecis.Count >= 2 && !_jumpers.Contains(j)) //Must have two valid level indices to be a valid jumper
                        {
                            canvas.Children.Add(j.ConnectionLine);
                            _jumpers.Add(j);
                        }
                    }
                }
                // Sorting by lowest level sets the left-to-right order of the lanes drawn during
                // layout.
                _jumpers.Sort();
            }

            _loaded = true;
        }

        /// <summary>
        /// Runs on every layout pass, so markers and lines follow layout changes. The first
        /// realized level cell gives the width, which is split into one lane per jumper plus one: a
        /// 120-wide cell with three jumpers puts them at x 30, 60 and 90.
        /// </summary>
        void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            if (!_loaded)
            {
                return;
            }

            if (_jumpers.Count <= 0 || _levels.Count <= 0)
            {
                return;
            }

            DataGridCell laneCell = null;
            for (int index = 0; index < _levels.Count && laneCell == null; ++index)
            {
                if (EnsureCell(index))
                {
                    laneCell = _levels[index].Cell;
                }
            }
            if (laneCell == null)
            {
                return;
            }
            double startingX = laneCell.ActualWidth / (_jumpers.Count + 1);
            double X = startingX;
            foreach (Jumper j in _jumpers)
            {
                if (j.LevelIndecis.Count >= 2)
                {
                    for (int index = 0; index < j.LevelIndecis.Count; ++index)
                    {
                        int i = j.LevelIndecis[index];
                        // Levels whose rows are not realized are skipped, so their markers and
                        // line ends keep their last positions.
                        if (!EnsureCell(i - 1))
                        {
                            continue;
                        }
                        JumperLevel jl = _levels[i - 1];
                        // The point at the lane's x and at mid-height of the cell is converted to
                        // canvas coordinates, and the marker is centered on it.
                        Point p = jl.Cell.TransformToVisual(canvas).Transform(new Point(X, jl.Cell.ActualHeight / 2.0));
                        jl.ConnectionPoint.SetValue(Canvas.TopProperty, p.Y - jl.ConnectionPoint.ActualHeight / 2.0);
                        jl.ConnectionPoint.SetValue(Canvas.LeftProperty, p.X - jl.ConnectionPoint.ActualWidth / 2.0);
                        jl.ConnectionPoint.Visibility = Visibility.Visible;

                        // Only the first and last levels set the line's ends. Middle levels share
                        // the same x, so their markers lie on the line.
                        if (index == 0) //first level index
                        {
                            j.ConnectionLine.X1 = p.X;
                            j.ConnectionLine.Y1 = p.Y;
                        }
                        else if (index == j.LevelIndecis.Count - 1) //last level index
                        {
                            j.ConnectionLine.X2 = p.X;
                            j.ConnectionLine.Y2 = p.Y;
                        }
                    }
                    X += startingX;
                }
            }
        }

        void DoOK(object sender, ExecutedRoutedEventArgs e)
        {
            _jumpers_raw_data = GetJumpersRawData();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// No DialogResult is set, so a modal ShowDialog returns false and JumpersRawData stays the
        /// input.
        /// </summary>
        void DoCancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        void AddJumper(object sender, ExecutedRoutedEventArgs e)
        {
            List<int> selectedLevelIndecis = new List<int>();
            foreach (object selection in dg_levels.SelectedItems)
            {
                JumperLevel jl = selection as JumperLevel;
                selectedLevelIndecis.Add(jl.Index);
            }

            AddJumper(selectedLevelIndecis);

            dg_levels.Focus();
        }

        /// <summary>
        /// Removes each selected level from its jumper, and a jumper left with fewer than two
        /// levels is deleted whole. Selecting 2 and 3 of jumper 1,2,3 first leaves 1,3 and then
        /// deletes it, which frees level 1 as well.
        /// </summary>
        void DelJumper(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (object selection in dg_levels.SelectedItems)
            {
                JumperLevel jl = selection as JumperLevel;

                Jumper j = GetJumper(jl.Index);
                if (j != null)
                {
                    RemoveLevelIndexFromJumper(j, jl.Index);
                }
            }

            dg_levels.Focus();
        }

        /// <summary>
        /// Needs two or more selected levels. The command is enabled at once if any of them is
        /// unjumpered; otherwise it is enabled only when they span two or more jumpers, which
        /// AddJumper merges. CanExecute is left false when all selected levels sit in one jumper.
        /// </summary>
        void CanAddJumper(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dg_levels != null && dg_levels.SelectedItems != null && dg_levels.SelectedItems.Count > 1)
            {
                List<Jumper> selJumpers = new List<Jumper>();
                foreach (object selection in dg_levels.SelectedItems)
                {
                    JumperLevel jl = selection as JumperLevel;
                    Jumper j = GetJumper(jl.Index);
                    if (j == null)
                    {
                        e.CanExecute = true;
                        return;
                    }
                    if (!selJumpers.Contains(j))
                    {
                        selJumpers.Add(j);
                    }
                }
                e.CanExecute = selJumpers.Count != 1;
            }
        }

        void CanDelJumper(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dg_levels != null && dg_levels.SelectedItems != null && dg_levels.SelectedItems.Count > 0 && _jumpers.Count > 0)
            {
                foreach (object selection in dg_levels.SelectedItems)
                {
                    JumperLevel jl = selection as JumperLevel;
                    if (GetJumper(jl.Index) != null)
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Joins the sorted jumpers, e.g. "1,2;4,5,6", or returns null when there are none.
        /// </summary>
        string GetJumpersRawData()
        {
            string rawData = null;
            if (_jumpers.Count > 0)
            {
                rawData = string.Empty;
                for (int index = 0; index < _jumpers.Count; ++index)
                {
                    if(index != 0)
                    {
                        rawData += _jumper_seperator;
                    }
                    rawData += _jumpers[index].ToString();
                }
            }
            return rawData;
        }

        /// <summary>
        /// Levels already in jumpers are removed from the caller's list and their jumpers are
        /// merged; the free levels left are then added. With A = 1,2 and B = 5,6, selecting 2, 3, 5
        /// collects [B, A], MergeJumpers keeps B as 1,2,5,6, and adding 3 gives 1,2,3,5,6. A new
        /// jumper is made only when none is found, so it always gets two or more free levels.
        /// </summary>
        void AddJumper(List<int> levelIndices)
        {
            if (levelIndices.Count < 2)
            {
                return;
            }

            List<Jumper> existingJumpers = new List<Jumper>();
            for (int index = levelIndices.Count - 1; index >= 0; --index)
            {
                Jumper j = GetJumper(levelIndices[index]);
                if (j != null)
                {
                    levelIndices.RemoveAt(index);
                    if (!existingJumpers.Contains(j))
                    {
                        existingJumpers.Add(j);
                    }
                }
            }

            Jumper newJumper = MergeJumpers(existingJumpers);
            if (newJumper == null)
            {
                newJumper = new Jumper();
                canvas.Children.Add(newJumper.ConnectionLine);
                _jumpers.Add(newJumper);
            }
            newJumper.AddLevelIndices(levelIndices);
            _jumpers.Sort();
        }

        /// <summary>
        /// Only the removed level's marker is hidden here. A two-level jumper is deleted whole,
        /// since one level cannot stay jumpered. Remove keeps the list sorted.
        /// </summary>
        void RemoveLevelIndexFromJumper(Jumper jumper, int levelIndex)
        {
            if(!jumper.LevelIndecis.Contains(levelIndex))
            {
                return;
            }

            if (jumper.LevelIndecis.Count <= 2)
            {
                DeleteJumper(jumper);
                return;
            }

            _levels[levelIndex - 1].ConnectionPoint.Visibility = Visibility.Hidden;
            jumper.LevelIndecis.Remove(levelIndex);
        }

        /// <summary>
        /// Markers are hidden before Clear because the loop needs the level numbers. Remove matches
        /// by Equals, so after Clear it takes the first jumper in the list whose levels are empty,
        /// normally this one.
        /// </summary>
        void DeleteJumper(Jumper jumper)
        {
            if (jumper == null)
            {
                return;
            }

            if (jumper.ConnectionLine != null)
            {
                canvas.Children.Remove(jumper.ConnectionLine);
            }

            foreach (int index in jumper.LevelIndecis)
            {
                _levels[index - 1].ConnectionPoint.Visibility = Visibility.Hidden;
            }

            jumper.LevelIndecis.Clear();
            _jumpers.Remove(jumper);
        }

        /// <summary>
        /// Binds the level's cell on first success, going from the row container to the cells
        /// presenter under it and then to the cell at column 1. Returns false while the row is not
        /// realized or not yet templated, and retries on the next call. The Contains check matters
        /// because adding an element already in Children throws.
        /// </summary>
        bool EnsureCell(int index)
        {
            JumperLevel level = _levels[index];
            if (level.Cell == null)
            {
                DataGridRow dgr = (DataGridRow)dg_levels.ItemContainerGenerator.ContainerFromIndex(index);
                if (dgr == null)
                {
                    return false;
                }
                DataGridCellsPresenter presenter = Util.FindVisualChild<DataGridCellsPresenter>(dgr);
                if (presenter == null)
                {
                    return false;
                }
                level.Cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(1);
                if (level.Cell == null)
                {
                    return false;
                }
            }
            if (!canvas.Children.Contains(level.ConnectionPoint))
            {
                canvas.Children.Add(level.ConnectionPoint);
            }
            return true;
        }

        Jumper GetJumper(int levelIndex)
        {
            foreach (Jumper j in _jumpers)
            {
                if (j.LevelIndecis.Contains(levelIndex))
                {
                    return j;
                }
            }

            return null;
        }

        Jumper MergeJumpers(List<Jumper> jumpers)
        {
            if (jumpers == null || jumpers.Count < 1)
            {
                return null;
            }

            if (jumpers.Count == 1)
            {
                return jumpers[0];
            }

            // Indices are copied before DeleteJumper clears them, then added to the first jumper.
            // Walking backwards lets RemoveAt leave earlier entries in place, and the passed list
            // ends with only the survivor.
            for (int index = jumpers.Count - 1; index > 0; --index) //jump over first one since we will merge others to the first one
            {
                Jumper removeJumper = jumpers[index];
                List<int> removeJLIs = new List<int>();
                foreach (int i in removeJumper.LevelIndecis)
                {
                    removeJLIs.Add(i);
                }
                jumpers.RemoveAt(index);
                DeleteJumper(removeJumper);
                jumpers[0].AddLevelIndices(removeJLIs);
            }
            return jumpers[0];
        }
    }
}
