// Stand-in for the maker's framework: the table view control (rows of text cells with an image,
// one selected row) that the older main window lists its ports in. Built on DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public enum CyTableViewSizeMode
    {
        NONE,
        FILL,
    }

    public class CyTableViewColumn : DataGridViewTextBoxColumn
    {
        private CyTableViewSizeMode m_sizeMode;

        /// <summary>FILL makes the column take the width the others leave.</summary>
        public CyTableViewSizeMode SizeMode
        {
            get { return m_sizeMode; }
            set
            {
                m_sizeMode = value;
                AutoSizeMode = (value == CyTableViewSizeMode.FILL)
                    ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
            }
        }

        public bool Readonly
        {
            get { return ReadOnly; }
            set { ReadOnly = value; }
        }
    }

    public class CyTableViewTextCell : DataGridViewTextBoxCell
    {
        public CyTableViewTextCell(bool editable, string text)
        {
            ReadOnly = !editable;
            Value = text;
        }
    }

    public class CyTableViewRow : DataGridViewRow
    {
        private int m_imageIndex = -1;

        /// <summary>The table's image shown before the first cell's text; -1 for none.</summary>
        public int ImageIndex
        {
            get { return m_imageIndex; }
            set
            {
                m_imageIndex = value;
                if (DataGridView != null)
                {
                    DataGridView.InvalidateRow(Index);
                }
            }
        }
    }

    public class CyTableViewSelectionEventArgs<T> : EventArgs
    {
        public CyTableViewSelectionEventArgs(T previousSelectedItem)
        {
            PreviousSelectedItem = previousSelectedItem;
        }

        public T PreviousSelectedItem { get; private set; }
    }

    /// <summary>Follows the table's current row as the one selected row.</summary>
    public class CyTableViewRowSelector
    {
        private DataGridView m_grid;
        private CyTableViewRow m_selected;
        // Set while the table changes its rows, so that passing states raise no event.
        internal bool m_quiet;

        public event EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>> SelectionChanged;

        internal void Attach(DataGridView grid)
        {
            m_grid = grid;
            grid.CurrentCellChanged += delegate
            {
                if (!m_quiet)
                {
                    Sync();
                }
            };
        }

        public CyTableViewRow SelectedItem
        {
            get { return m_selected; }
            set
            {
                m_grid.CurrentCell = (value != null) ? value.Cells[0] : null;
                Sync();
            }
        }

        /// <summary>Takes the table's current row as selected, raising SelectionChanged if it moved.</summary>
        internal void Sync()
        {
            CyTableViewRow row = (m_grid.CurrentCell != null) ? m_grid.Rows[m_grid.CurrentCell.RowIndex] as CyTableViewRow : null;
            if (row != m_selected)
            {
                CyTableViewRow previous = m_selected;
                m_selected = row;
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new CyTableViewSelectionEventArgs<CyTableViewRow>(previous));
                }
            }
        }
    }

    public class CyTableView<TSelector> : DataGridView where TSelector : CyTableViewRowSelector, new()
    {
        private readonly TSelector m_selection = new TSelector();
        private readonly RowCollection m_rows;
        private readonly CellStyle m_cellStyle;
        private readonly ImageCollection m_images;

        public CyTableView()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            MultiSelect = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            CurrentCellRequired = true;
            m_rows = new RowCollection(this);
            m_cellStyle = new CellStyle(this);
            m_images = new ImageCollection(this);
            m_selection.Attach(this);
        }

        public TSelector Selection { get { return m_selection; } }

        /// <summary>The colour behind the rows.</summary>
        public override Color BackColor
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }

        /// <summary>When false, adding or removing rows does not make a row current by itself.</summary>
        public bool CurrentCellRequired { get; set; }

        public new RowCollection Rows { get { return m_rows; } }

        public new CellStyle DefaultCellStyle { get { return m_cellStyle; } }

        public ImageCollection Images { get { return m_images; } }

        /// <summary>
        /// Runs a change that may move the current cell by itself (rows added or removed, the
        /// handle or binding made), keeps the selected row current, then raises one event at most.
        /// </summary>
        private void Settle(Action change)
        {
            CyTableViewRow selected = m_selection.SelectedItem;
            m_selection.m_quiet = true;
            try
            {
                change();
                DataGridViewCell cell = (selected != null && selected.DataGridView == this) ? selected.Cells[0] : null;
                if (CurrentCell != cell && (cell != null || !CurrentCellRequired))
                {
                    CurrentCell = cell;
                }
            }
            finally
            {
                m_selection.m_quiet = false;
            }
            m_selection.Sync();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            Settle(delegate { base.OnHandleCreated(e); });
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            Settle(delegate { base.OnBindingContextChanged(e); });
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            CyTableViewRow row = (e.RowIndex >= 0 && e.ColumnIndex == 0) ? base.Rows[e.RowIndex] as CyTableViewRow : null;
            Image image = (row != null && row.ImageIndex >= 0 && row.ImageIndex < m_images.Count) ? m_images[row.ImageIndex] : null;
            if (image != null)
            {
                // The text moves right to leave room for the image in front of it.
                e.CellStyle.Padding = new Padding(image.Width + 4, 0, 0, 0);
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                e.Graphics.DrawImage(image, e.CellBounds.X + 2, e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2, image.Width, image.Height);
                e.Handled = true;
            }
            base.OnCellPainting(e);
        }

        public class RowCollection : IEnumerable<CyTableViewRow>
        {
            private readonly CyTableView<TSelector> m_view;

            internal RowCollection(CyTableView<TSelector> view)
            {
                m_view = view;
            }

            public int Count { get { return ((DataGridView)m_view).Rows.Count; } }

            public CyTableViewRow this[int index] { get { return (CyTableViewRow)((DataGridView)m_view).Rows[index]; } }

            public void Add(CyTableViewRow row)
            {
                m_view.Settle(delegate { ((DataGridView)m_view).Rows.Add(row); });
            }

            public void Remove(CyTableViewRow row)
            {
                m_view.Settle(delegate { ((DataGridView)m_view).Rows.Remove(row); });
            }

            public IEnumerator<CyTableViewRow> GetEnumerator()
            {
                foreach (DataGridViewRow row in ((DataGridView)m_view).Rows)
                {
                    yield return (CyTableViewRow)row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public class CellStyle
        {
            private readonly DataGridView m_grid;

            internal CellStyle(DataGridView grid)
            {
                m_grid = grid;
            }

            /// <summary>None draws no lines between the cells.</summary>
            public ButtonBorderStyle BorderStyle
            {
                get { return (m_grid.CellBorderStyle == DataGridViewCellBorderStyle.None) ? ButtonBorderStyle.None : ButtonBorderStyle.Solid; }
                set { m_grid.CellBorderStyle = (value == ButtonBorderStyle.None) ? DataGridViewCellBorderStyle.None : DataGridViewCellBorderStyle.Single; }
            }
        }

        public class ImageCollection : List<Image>
        {
            private readonly Control m_owner;

            internal ImageCollection(Control owner)
            {
                m_owner = owner;
            }

            /// <summary>Adds the image for rows to refer to by ImageIndex; returns its index.</summary>
            public int AddImage(Image image)
            {
                Add(image);
                m_owner.Invalidate();
                return Count - 1;
            }
        }
    }
}
