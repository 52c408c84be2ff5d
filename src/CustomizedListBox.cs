/*
 * An owner-drawn list box whose rows are multi-column ColorizedRow objects. Each row is painted
 * column by column using per-column widths, with optional indentation under group label rows,
 * hover tooltips, drag-to-reorder and first-letter keyboard search. Rows are made with NewRow and
 * filled through Get/Set by row and column index. ColumnCount and SetWidth must be set before rows
 * are drawn, because drawing reads a width for every column. Group inserts label rows and gathers
 * each group's rows under its label, move keeps a dragged row inside its group, and UnGroup strips
 * the labels again.
 */
namespace COFEE
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

    /// <summary>
    /// Summary description for Customized Control.
    /// </summary>
	/// 
	public class CustomizedListBox : ListBox
	{
		/// <summary>
		/// One tooltip is shared by every row; its text is replaced whenever the pointer reaches a
		/// different row.
		/// </summary>
		private ToolTip tips;
		public int ColumnCount = 1;
        /// <summary>
        /// Pixel width of each column, filled by SetWidth; a width of 0 hides that column when
        /// drawing.
        /// </summary>
        private ArrayList mWidth = null;
		public bool Header = false;
		/// <summary>
		/// bMouseDown and LastDownIndex track a left-button drag, and LastDownIndex follows the
		/// dragged row to its new place after each move.
		/// </summary>
		private bool bMouseDown = false;
		private int LastDownIndex = -1;
		/// <summary>
		/// The row whose tooltip text was set last, so moving within one row does not rebuild the
		/// text.
		/// </summary>
		private int LastUpIndex = -1;
		public bool bToolTips = true;
		/// <summary>
		/// UToolTips and DToolTips are the first and last columns, inclusive, joined into the
		/// tooltip's first line.
		/// </summary>
		public int UToolTips = 0;
        public int DToolTips = 1;
		public Color SelectedBackground = Color.Black;
		public Color SelectedForeground = Color.White;
		/// <summary>
		/// Set by Group and cleared by UnGroup; while it is set, non-label rows are drawn 10 pixels
		/// to the right.
		/// </summary>
		private bool bGroup = false;

		/// <summary>
		/// Class constructor
		/// </summary>
        public CustomizedListBox() 
        {
			tips = new ToolTip(new System.ComponentModel.Container());
			tips.InitialDelay = 500;
			tips.ReshowDelay = 500;
			tips.AutoPopDelay = 3000;
			tips.Active = true;
            this.TabStop = true;
			// OwnerDrawFixed makes HandleDrawItem paint every row, all at one item height.
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.MouseDown += new MouseEventHandler(this.HandleMouseDown);
			this.MouseUp += new MouseEventHandler(this.HandleMouseUp);
			this.MouseMove += new MouseEventHandler(this.HandleMouseMove);
            this.DrawItem += new DrawItemEventHandler(this.HandleDrawItem);
			this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
        }	// end of Constructor(s)

		/// <summary>
		/// Mark/Unmark/IsMarked -- mark control
		/// </summary>
		public void Mark(int index)
		{
			((ColorizedRow)this.Items[index]).Mark();
		}

		public void UnMark(int index)
		{
			((ColorizedRow)this.Items[index]).UnMark();
		}

		public bool IsMarked(int index)
		{
			return ((ColorizedRow)this.Items[index]).IsMarked();
		}

		public bool IsGroupLabel(int index)
		{
			return ((ColorizedRow)this.Items[index]).IsGroupLabel();
		}

		public int NewRow()
		{
			return NewRow(false);
		}

		/// <summary>
		/// Appends a row (a group label row when g is true) with ColumnCount cells and returns its
		/// index.
		/// </summary>
		public int NewRow(bool g)
		{
			// Cells start as "", since Mono draws a row as soon as it is added, before NewRow sets
			// them; the string casts in drawing, tooltips and key search read them.
			this.Items.Add(new ColorizedRow(ColumnCount, g));
			for (int i=0;i<ColumnCount;i++)
			{
				this.Set(this.Items.Count-1,i,"");
			}
			return this.Items.Count-1;
		}
		
		public void SetWidth(int col, int w)
		{
			// The list is rebuilt with 100 for every column when it is missing or smaller than
			// ColumnCount, which discards any widths set earlier.
			if ((mWidth == null) || (mWidth.Capacity < ColumnCount))
			{
				mWidth = new ArrayList(ColumnCount);
				for (int i=0;i<ColumnCount;i++)
					mWidth.Add(100);
			}
			mWidth[col] = w;
		}

		public object Get(int i, int j)
		{
            return ((ColorizedRow)this.Items[i]).Cells[j];
		}

		/// <summary>
		/// The single-index overloads of Get, Set and Remove act on SelectedIndex, so a row must be
		/// selected first.
		/// </summary>
		public object Get(int j)
		{
			return ((ColorizedRow)this.Items[this.SelectedIndex]).Cells[j];
		}

		public void Set(int i, int j, object s)
		{
            ((ColorizedRow)this.Items[i]).Cells[j] = s;
		}

		public void Set(int j, object s)
		{
			((ColorizedRow)this.Items[this.SelectedIndex]).Cells[j] = s;
		}

		public void Remove(int index)
		{
			this.Items.RemoveAt(index);
		}

		public void Remove()
		{
			this.Remove(this.SelectedIndex);
		}

		public int Count()
		{
			return this.Items.Count;
		}

		private void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) 
			{
				bMouseDown = false;
			}
		}

		private void HandleMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) 
			{
				bMouseDown = true;
				// Remembers the row under the pointer where the drag starts, or -1 if there is
				// none.
				LastDownIndex = this.IndexFromPoint(e.X, e.Y);
			}
		}

		/// <summary>
		/// The first loop clamps dst beside the first group label between src and dst, and the jump
		/// of i ends the scan, so a dragged row never leaves its group. The row then moves by
		/// adjacent swaps. Returns the row's new place.
		/// </summary>
		private int move(int src, int dst)
		{
			// Example: src 5, dst 1, label at 3 gives dst 4 and stops the scan, so the row swaps
			// once, into place 4 just below the label.
			if (src > dst)
			{
				for (int i=src;i>dst;i--)
				{
					if (((ColorizedRow)(this.Items[i])).IsGroupLabel())
					{
						int tmp;
						tmp = dst;
						dst = i+1;
						i = tmp;
					}
				}
				for (int i=LastDownIndex;i>dst;i--)
				{
					object tmp;
					tmp = this.Items[i];
					this.Items[i] = this.Items[i-1];
					this.Items[i-1] = tmp;
				}
			}
			else
			{
				for (int i=src;i<dst;i++)
				{
					if (((ColorizedRow)(this.Items[i])).IsGroupLabel())
					{
						int tmp;
						tmp = dst;
						dst = i-1;
						i = tmp;
					}
				}
				for (int i=src;i<dst;i++)
				{
					object tmp;
					tmp = this.Items[i];
					this.Items[i] = this.Items[i+1];
					this.Items[i+1] = tmp;
				}
			}
			return dst;
		}


		private void HandleMouseMove(object sender, MouseEventArgs e)
		{
			int i1 = this.IndexFromPoint(e.X, e.Y);
			// Over a label row there is no drag step and no tooltip, so rows are never dropped
			// onto a label.
			if ((i1>=0) && (((ColorizedRow)(this.Items[i1])).IsGroupLabel()))
				return;
			if (i1 >= 0)
			{
				if (bMouseDown)
				{
					if (LastDownIndex != i1)
					{
						if (this.SelectionMode == SelectionMode.MultiExtended)
						{
							for (int i=0;i<this.SelectedIndices.Count;i++)
							{
								
							}
						} 
						else 
						{
							// The returned place is stored so the next mouse move continues from
							// where the row now is.
							i1 = move(LastDownIndex, i1);
						}

						LastDownIndex = i1;
					}
				} 
				else 
				{
					int i = this.IndexFromPoint(e.X, e.Y);
					if ((i != -1) && (LastUpIndex != i) && (bToolTips))
					{
						String t = "";
						for (int j = UToolTips; j<=DToolTips ;j++)
						{
							t += (string)this.Get(i, j) + " ";
						}
						t += Environment.NewLine;
						// When tooltips are on, column 2 of a hovered row must hold a Hashtable
						// whose "Description" entry is a string.
						t += (string)((Hashtable)this.Get(i,2))["Description"];
						tips.SetToolTip(this, t);
						LastUpIndex = i;
					}
				}
			}
		}

		private void HandleDrawItem(object sender, DrawItemEventArgs e)
		{
			if (this.Items.Count > 0)
			{
                if (e.Index >= 0)
                {
				    ColorizedRow cr = (ColorizedRow)this.Items[e.Index];
				    Rectangle rect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
				    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					    e.Graphics.FillRectangle(new SolidBrush(SelectedBackground), rect);
				    else
					    e.Graphics.FillRectangle(new SolidBrush(cr.BackgroundColor), rect);
				    int Shift = 0;
				    if ((bGroup) && (cr.IsGroupLabel() == false))
					    Shift += 10;
				    for (int i=0;i<ColumnCount;i++)
				    {
					    // Example with widths 100, 0, 50 while grouped: column 0 is drawn at X+10,
					    // column 1 is skipped, and column 2 is drawn at X+110.
					    if ((int)mWidth[i] != 0)
					    {
						    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
							    e.Graphics.DrawString((string)cr.Cells[i], this.Font, new SolidBrush(SelectedForeground), e.Bounds.X + Shift, e.Bounds.Y);
						    else
							    e.Graphics.DrawString((string)cr.Cells[i], this.Font, new SolidBrush(cr.ForegroundColor), e.Bounds.X + Shift, e.Bounds.Y);
						    e.DrawFocusRectangle();
						    Shift += (int)mWidth[i];
					    }
				    }
                }
            }
		}

		/// <summary>
		/// Compare(i, j) returns true when the row at j should come before the row at i; Sort sets
		/// parent first so Compare can read cells through Get.
		/// </summary>
		public abstract class SortingCmp
		{
			public CustomizedListBox parent = null;
			public abstract bool Compare(int i, int j);
		}

		public void Sort(SortingCmp cmp)
		{
			cmp.parent = this;
			int count = this.Items.Count;
			// For each place i, every later row that Compare prefers is swapped into i, and later
			// rows are then tested against that new row.
			for (int i=0;i<count;i++)
				for (int j=i;j<count;j++)
				{
					if (cmp.Compare(i,j))
					{
						object tmp;
						tmp = this.Items[i];
						this.Items[i] = this.Items[j];
						this.Items[j] = tmp;
					}
				}
		}

		/// <summary>
		/// Identify(i) returns the group number, an index into names, of the row now at index i;
		/// names supplies the label texts in order.
		/// </summary>
		public abstract class Groups
		{
			public CustomizedListBox parent;
			public abstract int Identify(int i);

			public object[] names;

			public Groups()
			{}
		}

		public void UnGroup()
		{
			bGroup = false;
			for (int i=0;i<this.Count();i++)
			{
				if (((ColorizedRow)(this.Items[i])).IsGroupLabel())
				{
					this.Items.RemoveAt(i);
					// Stepping back re-examines the row that slid into the removed place.
					i--;
				}
			}
		}

		public void Group(Groups g)
		{
			g.parent = this;
			this.UnGroup();
			bGroup = true;
			// Shift counts the rows already gathered under earlier labels. Example: names A, B and
			// rows r0(B), r1(A) give label A, r1, label B, r0. Rows that match no group stay after
			// all gathered rows.
			int Shift = 0;
			for (int i=0;i<g.names.Length;i++)
			{
				int start = i+1+Shift;
				this.Items.Insert(start-1, new ColorizedRow(this.ColumnCount, true));
                this.Set(start-1, 0, g.names[i]);
                // Label rows write column 1, so ColumnCount must be at least 2.
                this.Set(start-1, 1, "");
				for (int j=start;j<this.Count();j++)
				{
					if (g.Identify(j) == i)
					{
						// Each matching row is swapped up to just after the rows already gathered
						// for this group.
						for (int k=j;k>i+1+Shift;k--)
						{
							object tmp;
							tmp = this.Items[k];
							this.Items[k] = this.Items[k-1];
							this.Items[k-1] = tmp;
						}
						Shift ++;
					}
				}
			}
		}

		/// <summary>
		/// A row's label flag is fixed when it is built; "marked" means a LightGray foreground.
		/// </summary>
		class ColorizedRow
		{
			private bool bGroup;

			public System.Collections.ArrayList Cells;
			public Color ForegroundColor;
			public Color BackgroundColor;

			public ColorizedRow(int col, bool g)
			{
				ForegroundColor = Color.Black;
				BackgroundColor = Color.White;
				this.Cells = new ArrayList(col);
				for (int i=0;i<col;i++)
					this.Cells.Add("");
				bGroup = g;
			}

			public bool IsGroupLabel()
			{
				return bGroup;
			}

			public void Mark()
			{
				this.ForegroundColor = Color.LightGray;
			}

			public void UnMark()
			{
				this.ForegroundColor = Color.Black;
			}

			public bool IsMarked()
			{
				return this.ForegroundColor.Equals(Color.LightGray);
			}

			public virtual bool IsMovable()
			{
				return true;
			}
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (this.Count() == 0)
				return;
			int n = 0;
			// The search starts at the row after the selection and wraps around. n counts the rows
			// tried, so a full circle without a match leaves the selection as it was.
			int i = (this.SelectedIndex + 1) % this.Count();
			// A row whose first column is still empty never matches.
			while (((string)this.Get(i,0)) == "" || ((string)this.Get(i,0)).ToCharArray()[0].ToString().ToLower() != e.KeyData.ToString().ToLower())
			{
				if (n == this.Count())
					break;
				i = (i+1)%this.Count();
				n++;
			}
			if (n < this.Count())
			{
				// For the "c" key, the row before the matching row is selected.
				if (e.KeyData.ToString().ToLower() == "c")
				{
					this.SelectedIndex = (this.Count()+i-1)%this.Count();
				}
				else
					this.SelectedIndex = i;
			}
		}
	}
}
