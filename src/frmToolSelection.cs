/*
 * A dialog that picks and orders tools to run. The left list holds every tool known to
 * ToolManager, and the right list holds an ordered run sequence that may contain repeats. Each row
 * has three columns: tool, arguments and the tool's Hashtable. A row is identified by tool plus
 * arguments joined with no separator. Including a tool marks its row in the left list, and
 * excluding its last copy clears the mark. ReGroup re-applies whichever grouping is checked in the
 * left list's context menu. On OK or Save, ConfirmSequence writes the right list's file names back
 * into ToolManager.RunningSequence.
 */
namespace COFEE {
  using System;
  using System.Drawing;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using Microsoft.VisualBasic;
  using System.Management;
  using System.IO;

public class frmToolSelection : System.Windows.Forms.Form {
  /// <summary>
  /// Lists every application from ToolManager.Applications; a row is marked while at least one copy
  /// of it sits in lbRun.
  /// </summary>
  private CustomizedListBox lbWhole;
  /// <summary>
  /// The ordered run list; its rows are column-for-column copies of lbWhole rows, so the same tool
  /// may appear more than once.
  /// </summary>
  private CustomizedListBox lbRun;
  private System.Windows.Forms.Button btnInclude;
  private System.Windows.Forms.Button btnExclude;
  private System.Windows.Forms.GroupBox gbWhole;
  private System.Windows.Forms.GroupBox gbRun;
  private System.Windows.Forms.Button btnAll;
  private System.Windows.Forms.Button btnNone;
  private System.Windows.Forms.TabControl tabControl1;
  private System.Windows.Forms.Label lblNoOfCmd;
  private System.Windows.Forms.Label txtNoOfCmd;
  private System.Windows.Forms.Label lblNoOfSelectedCmd;
  private System.Windows.Forms.Label txtNoOfSelectedCmd;
  private System.Windows.Forms.TabPage tpTool;
  private System.Windows.Forms.Button btnLoad;
  private System.Windows.Forms.Button btnSave;
  private System.Windows.Forms.Button btnAdd;
  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.Container components = null;
  /// <summary>
  /// Widths for columns 0 to 2; the third column holds the tool Hashtable and has width 0, so it is
  /// carried in each row but not drawn. The array must have at least ColumnCount entries.
  /// </summary>
  private int[] ColumnWidth={100,100,0};
  private System.Windows.Forms.Button btnCancel;
  private System.Windows.Forms.Button btnOK;
  /// <summary>
  /// ReGroup and the grouping handlers address items by position, so the order set in
  /// frmToolSelection_Load matters: 0 Remove, 1 separator, 2 Sort, 3 separator, 4 No Grouping, 5
  /// Group By Family, 6 Group By Selection, 7 separator, 8 Property.
  /// </summary>
  private ContextMenu muWhole;
  private ContextMenu muRun;
  private ContextMenu muGroup;

  public frmToolSelection() {
    InitializeComponent();
    // ColumnCount must be set before SetWidth, because the loop runs up to it and indexes
    // ColumnWidth with it.
    this.lbWhole.ColumnCount=3;
    for( int i = 0; i < this.lbWhole.ColumnCount; i++ ) {
      this.lbWhole.SetWidth(i,ColumnWidth[i]);
    }

    this.lbRun.ColumnCount=3;
    for( int i = 0; i < this.lbRun.ColumnCount; i++ ) {
      this.lbRun.SetWidth(i,ColumnWidth[i]);
    }
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing ) {
    if ( disposing ) {
      if (components != null) {
        components.Dispose();
      }
    }
    base.Dispose( disposing );
  }

  #region Windows Form Designer generated code
  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent() {
      this.lbWhole = new COFEE.CustomizedListBox();
      this.lbRun = new COFEE.CustomizedListBox();
      this.btnInclude = new System.Windows.Forms.Button();
      this.btnExclude = new System.Windows.Forms.Button();
      this.gbWhole = new System.Windows.Forms.GroupBox();
      this.gbRun = new System.Windows.Forms.GroupBox();
      this.btnAll = new System.Windows.Forms.Button();
      this.btnNone = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tpTool = new System.Windows.Forms.TabPage();
      this.btnAdd = new System.Windows.Forms.Button();
      this.btnSave = new System.Windows.Forms.Button();
      this.btnLoad = new System.Windows.Forms.Button();
      this.txtNoOfSelectedCmd = new System.Windows.Forms.Label();
      this.lblNoOfSelectedCmd = new System.Windows.Forms.Label();
      this.txtNoOfCmd = new System.Windows.Forms.Label();
      this.lblNoOfCmd = new System.Windows.Forms.Label();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.gbWhole.SuspendLayout();
      this.gbRun.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.tpTool.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbWhole
      // 
      this.lbWhole.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.lbWhole.HorizontalExtent = 700;
      this.lbWhole.HorizontalScrollbar = true;
      this.lbWhole.Location = new System.Drawing.Point(8, 16);
      this.lbWhole.Name = "lbWhole";
      this.lbWhole.Size = new System.Drawing.Size(240, 264);
      this.lbWhole.TabIndex = 0;
      this.lbWhole.GotFocus += new System.EventHandler(this.lbWhole_GotFocus);
      this.lbWhole.DoubleClick += new System.EventHandler(this.lbWhole_DoubleClick);
      this.lbWhole.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbWhole_MouseUp);
      // 
      // lbRun
      // 
      this.lbRun.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.lbRun.HorizontalExtent = 700;
      this.lbRun.HorizontalScrollbar = true;
      this.lbRun.Location = new System.Drawing.Point(8, 16);
      this.lbRun.Name = "lbRun";
      this.lbRun.Size = new System.Drawing.Size(248, 264);
      this.lbRun.TabIndex = 1;
      this.lbRun.GotFocus += new System.EventHandler(this.lbRun_GotFocus);
      this.lbRun.DoubleClick += new System.EventHandler(this.lbRun_DoubleClick);
      this.lbRun.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbRun_MouseUp);
      // 
      // btnInclude
      // 
      this.btnInclude.Enabled = false;
      this.btnInclude.Location = new System.Drawing.Point(272, 120);
      this.btnInclude.Name = "btnInclude";
      this.btnInclude.Size = new System.Drawing.Size(32, 23);
      this.btnInclude.TabIndex = 2;
      this.btnInclude.Text = ">";
      this.btnInclude.Click += new System.EventHandler(this.btnInclude_Click);
      // 
      // btnExclude
      // 
      this.btnExclude.Enabled = false;
      this.btnExclude.Location = new System.Drawing.Point(272, 160);
      this.btnExclude.Name = "btnExclude";
      this.btnExclude.Size = new System.Drawing.Size(32, 23);
      this.btnExclude.TabIndex = 3;
      this.btnExclude.Text = "<";
      this.btnExclude.Click += new System.EventHandler(this.btnExclude_Click);
      // 
      // gbWhole
      // 
      this.gbWhole.Controls.Add(this.lbWhole);
      this.gbWhole.Location = new System.Drawing.Point(8, 8);
      this.gbWhole.Name = "gbWhole";
      this.gbWhole.Size = new System.Drawing.Size(256, 288);
      this.gbWhole.TabIndex = 4;
      this.gbWhole.TabStop = false;
      this.gbWhole.Text = "Applications List";
      // 
      // gbRun
      // 
      this.gbRun.Controls.Add(this.lbRun);
      this.gbRun.Location = new System.Drawing.Point(312, 8);
      this.gbRun.Name = "gbRun";
      this.gbRun.Size = new System.Drawing.Size(264, 288);
      this.gbRun.TabIndex = 5;
      this.gbRun.TabStop = false;
      this.gbRun.Text = "Running Sequence";
      // 
      // btnAll
      // 
      this.btnAll.Location = new System.Drawing.Point(272, 80);
      this.btnAll.Name = "btnAll";
      this.btnAll.Size = new System.Drawing.Size(32, 23);
      this.btnAll.TabIndex = 6;
      this.btnAll.Text = ">>";
      this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
      // 
      // btnNone
      // 
      this.btnNone.Location = new System.Drawing.Point(272, 200);
      this.btnNone.Name = "btnNone";
      this.btnNone.Size = new System.Drawing.Size(34, 23);
      this.btnNone.TabIndex = 7;
      this.btnNone.Text = "<<";
      this.btnNone.Click += new System.EventHandler(this.btnNone_Click);
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tpTool);
      this.tabControl1.Location = new System.Drawing.Point(0, 8);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(592, 384);
      this.tabControl1.TabIndex = 9;
      // 
      // tpTool
      // 
      this.tpTool.Controls.Add(this.btnAdd);
      this.tpTool.Controls.Add(this.btnSave);
      this.tpTool.Controls.Add(this.btnLoad);
      this.tpTool.Controls.Add(this.txtNoOfSelectedCmd);
      this.tpTool.Controls.Add(this.lblNoOfSelectedCmd);
      this.tpTool.Controls.Add(this.txtNoOfCmd);
      this.tpTool.Controls.Add(this.lblNoOfCmd);
      this.tpTool.Controls.Add(this.btnInclude);
      this.tpTool.Controls.Add(this.btnExclude);
      this.tpTool.Controls.Add(this.gbWhole);
      this.tpTool.Controls.Add(this.gbRun);
      this.tpTool.Controls.Add(this.btnNone);
      this.tpTool.Controls.Add(this.btnAll);
      this.tpTool.Location = new System.Drawing.Point(4, 22);
      this.tpTool.Name = "tpTool";
      this.tpTool.Size = new System.Drawing.Size(584, 358);
      this.tpTool.TabIndex = 0;
      this.tpTool.Text = "Tool";
      // 
      // btnAdd
      // 
      this.btnAdd.Location = new System.Drawing.Point(8, 328);
      this.btnAdd.Name = "btnAdd";
      this.btnAdd.Size = new System.Drawing.Size(105, 23);
      this.btnAdd.TabIndex = 24;
      this.btnAdd.Text = "Add Tool";
      this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
      // 
      // btnSave
      // 
      this.btnSave.Location = new System.Drawing.Point(472, 328);
      this.btnSave.Name = "btnSave";
      this.btnSave.Size = new System.Drawing.Size(105, 23);
      this.btnSave.TabIndex = 23;
      this.btnSave.Text = "Save Order";
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // btnLoad
      // 
      this.btnLoad.Location = new System.Drawing.Point(368, 328);
      this.btnLoad.Name = "btnLoad";
      this.btnLoad.Size = new System.Drawing.Size(105, 23);
      this.btnLoad.TabIndex = 22;
      this.btnLoad.Text = "Load Order";
      this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
      // 
      // txtNoOfSelectedCmd
      // 
      this.txtNoOfSelectedCmd.Location = new System.Drawing.Point(544, 304);
      this.txtNoOfSelectedCmd.Name = "txtNoOfSelectedCmd";
      this.txtNoOfSelectedCmd.Size = new System.Drawing.Size(32, 23);
      this.txtNoOfSelectedCmd.TabIndex = 20;
      // 
      // lblNoOfSelectedCmd
      // 
      this.lblNoOfSelectedCmd.Location = new System.Drawing.Point(320, 304);
      this.lblNoOfSelectedCmd.Name = "lblNoOfSelectedCmd";
      this.lblNoOfSelectedCmd.Size = new System.Drawing.Size(208, 23);
      this.lblNoOfSelectedCmd.TabIndex = 19;
      this.lblNoOfSelectedCmd.Text = "Number of Commands Selected";
      // 
      // txtNoOfCmd
      // 
      this.txtNoOfCmd.Location = new System.Drawing.Point(232, 304);
      this.txtNoOfCmd.Name = "txtNoOfCmd";
      this.txtNoOfCmd.Size = new System.Drawing.Size(32, 23);
      this.txtNoOfCmd.TabIndex = 18;
      // 
      // lblNoOfCmd
      // 
      this.lblNoOfCmd.Location = new System.Drawing.Point(16, 304);
      this.lblNoOfCmd.Name = "lblNoOfCmd";
      this.lblNoOfCmd.Size = new System.Drawing.Size(216, 23);
      this.lblNoOfCmd.TabIndex = 17;
      this.lblNoOfCmd.Text = "Available Commands for Selection";
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(480, 416);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(111, 24);
      this.btnCancel.TabIndex = 18;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point(368, 416);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(104, 23);
      this.btnOK.TabIndex = 19;
      this.btnOK.Text = "OK";
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // frmToolSelection
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(592, 445);
      this.ControlBox = false;
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.tabControl1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "frmToolSelection";
      this.Text = "Tool Selection";
      this.Load += new System.EventHandler(this.frmToolSelection_Load);
      this.gbWhole.ResumeLayout(false);
      this.gbRun.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.tpTool.ResumeLayout(false);
      this.ResumeLayout(false);
  }
  #endregion

  private void frmToolSelection_Load(object sender, System.EventArgs e) {
    // Enter clicks OK, which calls ConfirmSequence; Escape clicks Cancel.
    this.AcceptButton=btnOK;
    this.CancelButton=btnCancel;

    // Restore runs before the menus are built; it does not call ReGroup, so it never touches
    // muWhole while it is still null.
    Restore();

    // lbWhole Menu Setting
    this.muWhole=new System.Windows.Forms.ContextMenu();
    this.muWhole.MenuItems.Add("Remove",new System.EventHandler(RemoveApp));
    this.muWhole.MenuItems.Add("-");
    this.muWhole.MenuItems.Add("Sort By Command", new MenuItem[] { new MenuItem("Ascending",new System.EventHandler(SortByCommandlineAscEvt)), new MenuItem("Descending",new System.EventHandler(SortByCommandlineDescEvt)) });
    this.muWhole.MenuItems.Add("-");
    this.muWhole.MenuItems.Add("No Grouping",new System.EventHandler(NoGroupEvt));
    // Index 4 is "No Grouping"; starting with it checked means the first ReGroup calls UnGroup.
    this.muWhole.MenuItems[4].Checked = true;
    this.muWhole.MenuItems.Add("Group By Family",new System.EventHandler(GroupByFamilyEvt) );
    this.muWhole.MenuItems.Add("Group By Selection",new System.EventHandler(GroupBySelectionEvt) );
    this.muWhole.MenuItems.Add("-");
    this.muWhole.MenuItems.Add("Property",new System.EventHandler(ShowProperty));

    // lbRun Menu Setting
    this.muRun=new System.Windows.Forms.ContextMenu();
    this.muRun.MenuItems.Add("Duplicate",new System.EventHandler(DuplicateApp));

    //Test Group Menu
    this.muGroup=new System.Windows.Forms.ContextMenu();
    // These items have no click handlers and muGroup is not shown by any handler in this form.
    this.muGroup.MenuItems.Add("Add");
    this.muGroup.MenuItems.Add("Remove");
    this.muGroup.MenuItems.Add("-");
    this.muGroup.MenuItems.Add("Import");
    this.muGroup.MenuItems.Add("Export");
  }
  private void btnAdd_Click(object sender, System.EventArgs e) {
    frmToolProperty f=new frmToolProperty(this,false);
    f.ShowInTaskbar=false;
    if(f.ShowDialog(this)==System.Windows.Forms.DialogResult.OK) {
      // The new tool is persisted through ToolManager first, then added to lbWhole with its
      // Hashtable in column 2; columns 0 and 1 are read back out of that Hashtable.
      Hashtable tool=f.GetToolInfo();
      ToolManager.instance().WriteToolInfo(tool);
      int i=this.lbWhole.NewRow();
      this.lbWhole.Set(i,2,tool);
      this.lbWhole.Set(i,0,((Hashtable)this.lbWhole.Get(i,2))["Tool"]);
      this.lbWhole.Set(i,1,((Hashtable)this.lbWhole.Get(i,2))["Arguments"]);
      // The new row is appended at the end, so ReGroup puts it into the current grouping before
      // the list repaints.
      ReGroup();
      this.lbWhole.Refresh();
      ToolManager.instance().RefreshHash();
      this.txtNoOfCmd.Text = this.lbWhole.Count().ToString();
      Global.SysLog.WriteLine("Add a New Tool");
    }
  }
  private void ShowProperty(Object sender, System.EventArgs e ) {
    frmToolProperty f=new frmToolProperty(this,true);
    // The dialog is opened with the current row's Hashtable, and its result is not used.
    f.SetToolInfo((Hashtable)this.lbWhole.Get(2));
    f.ShowInTaskbar=false;
    f.ShowDialog(this);
  }

  private void RemoveApp(Object sender, System.EventArgs e ) {
    for(int i=0;i<this.lbRun.Items.Count;i++) {
      // Only the first run row whose tool plus arguments match is removed; setting i to Count ends
      // the loop.
      if(((String)this.lbWhole.Get(0)+(String)this.lbWhole.Get(1)==(String)this.lbRun.Get(i,0)+(String)this.lbRun.Get(i,1))) {
        this.lbRun.Remove(i);
        i=this.lbRun.Items.Count;
      }
    }
    Hashtable h=(Hashtable)this.lbWhole.Get(2);

    // The tool's descriptor file under tools is deleted using the FileName from the row's
    // Hashtable.
    File.Delete(Application.StartupPath+"\\tools\\"+(String)h["FileName"]);

    for(int i=0;i<ToolManager.instance().RunningSequence.Count;i++) {
      // RunningSequence stores names without extension (see ConfirmSequence), so ".xml" is
      // appended before comparing with FileName.
      if(ToolManager.instance().RunningSequence[i]+".xml"==(string)h["FileName"]) {
        ToolManager.instance().RunningSequence.RemoveAt(i);
        i=ToolManager.instance().RunningSequence.Count;
      }
    }

    MD5 md5=new MD5();
    // The Applications key is an MD5 of "|Tool Arguments|". For Tool "a.exe" and Arguments "-x",
    // the hashed text is "|a.exe -x|".
    String md5Key=md5.CalcStr("|"+(String)h["Tool"]+" "+(String)h["Arguments"]+"|");

    ToolManager.instance().Applications.Remove(md5Key);

    if(MessageBox.Show(this,"Do you want to remove the executable file ("+(String)h["Tool"]+") as well?","Remove Application",System.Windows.Forms.MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)==System.Windows.Forms.DialogResult.Yes) {
      // An OS-dependent tool has a copy in each of the three per-OS folders under bin, so all
      // three are deleted; otherwise only bin itself is used.
      if((string)h["OsDependence"]=="TRUE") {
        File.Delete(Application.StartupPath+"\\bin\\WinXP\\"+(String)h["Tool"]);
        File.Delete(Application.StartupPath+"\\bin\\Win2k\\"+(String)h["Tool"]);
        File.Delete(Application.StartupPath+"\\bin\\Win2k03\\"+(String)h["Tool"]);
      } else {
        File.Delete(Application.StartupPath+"\\bin\\"+(String)h["Tool"]);
      }
    }

    // Each required file listed under "Require" gets its own Yes/No prompt, with No as the default
    // button.
    ArrayList ary=(ArrayList)h["Require"];
    if(ary.Count>0) {
      foreach(object o in ary) {
        if(MessageBox.Show(this,"Do you want to remove the related dlls ("+(string)o+") as well?","Remove Application",System.Windows.Forms.MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)==System.Windows.Forms.DialogResult.Yes) {
          if((string)h["OsDependence"]=="TRUE") {
            File.Delete(Application.StartupPath+"\\bin\\WinXP\\"+(string)o);
            File.Delete(Application.StartupPath+"\\bin\\Win2k\\"+(string)o);
            File.Delete(Application.StartupPath+"\\bin\\Win2k03\\"+(string)o);
          } else {
            File.Delete(Application.StartupPath+"\\bin\\"+(string)o);
          }
        }
      }
    }
    // The lbWhole row is removed last, after every lookup above has read it.
    this.lbWhole.Remove();
  }

  private void DuplicateApp(Object sender, System.EventArgs e ) {
    // The current run row is copied, all three columns, to a new row at the end, which is then
    // selected. The lbWhole mark is left alone because that row is already marked.
    int run_row=this.lbRun.NewRow();
    for(int j=0;j<this.lbRun.ColumnCount;j++) {
      this.lbRun.Set(run_row,j,this.lbRun.Get(j));
    }
    this.lbRun.SelectedIndex=run_row;
    this.txtNoOfSelectedCmd.Text=this.lbRun.Items.Count.ToString();
  }

  public override void Refresh() {
    // The counts are recomputed from both lists, so callers can refresh labels and painting in a
    // single call.
    this.txtNoOfCmd.Text=this.lbWhole.Items.Count.ToString();
    this.txtNoOfSelectedCmd.Text=this.lbRun.Items.Count.ToString();
    this.lbWhole.Refresh();
    this.lbRun.Refresh();
  }

  private void btnInclude_Click(object sender, System.EventArgs e) {
    // A row can be included only once, and group label rows are not tools, so both are rejected
    // here.
    if(
      (lbWhole.SelectedItem!=null)
      &&(!this.lbWhole.IsMarked(lbWhole.SelectedIndex))
      &&(!this.lbWhole.IsGroupLabel(lbWhole.SelectedIndex))
    )
    {
      // Only the WinXP folder is checked for OS-dependent tools. For an OS-independent tool
      // "a.exe", the checked path is StartupPath + "\bin\a.exe".
      string path="\\bin\\";
      if((string)((Hashtable)this.lbWhole.Get(2))["OsDependence"]=="TRUE") {
        path+="WinXP\\";
      }

      // The tool and then each required file must exist; the first missing one shows a message and
      // stops without changing either list.
      if(File.Exists(Application.StartupPath+path+(string)this.lbWhole.Get(0))) {
        ArrayList ary=(ArrayList)((Hashtable)this.lbWhole.Get(2))["Require"];
        foreach(object o in ary) {
          if(!File.Exists(Application.StartupPath+path+(string)o)) {
            MessageBox.Show("Some require file(s) do(es) not exist!");
            return;
          }
        }
      } else {
        MessageBox.Show((String)this.lbWhole.Get(0)+" does not exist!");
        return;
      }

      // The row is marked before the copy and the selection is cleared after it; SelectedIndex is
      // still the source row while the columns are copied.
      this.lbWhole.Mark(this.lbWhole.SelectedIndex);
      int run_row=this.lbRun.NewRow();
      for(int j=0;j<this.lbRun.ColumnCount;j++) {
        this.lbRun.Set(run_row,j,this.lbWhole.Get(this.lbWhole.SelectedIndex,j));
      }
      this.lbWhole.SelectedIndex=-1;
      this.lbWhole.Refresh();
      this.lbRun.SelectedIndex=run_row;
      // Marking a row changes its group under Group By Selection, so grouping is re-applied.
      ReGroup();
      this.lbRun.Refresh();
      this.txtNoOfSelectedCmd.Text=this.lbRun.Items.Count.ToString();
    }
  }

  private void ReGroup() {
    // Items 4 to 6 are the grouping choices. PerformClick on the checked one re-runs its handler,
    // which regroups the rows against their current marks and contents.
    for(int i=4;i<=6;i++) {
      if(this.muWhole.MenuItems[i].Checked) {
        this.muWhole.MenuItems[i].PerformClick();
      }
    }
  }

  private void btnExclude_Click(object sender, System.EventArgs e) {
    if(lbRun.SelectedItem!=null) {
      // Tool and arguments are read before RemoveAt, because the selected row is gone afterwards.
      String tool=(string)this.lbRun.Get(0);
      String arg=(string)this.lbRun.Get(1);

      this.lbRun.Items.RemoveAt(lbRun.SelectedIndex);
      // Rows can be duplicated, so the lbWhole mark is cleared only if no other run row with the
      // same tool plus arguments remains.
      bool unmark=true;
      for(int i=0;i<this.lbRun.Count();i++) {
        if(i!=lbRun.SelectedIndex && (String)this.lbRun.Get(i,0)+(String)this.lbRun.Get(i,1)==tool+arg ) {
          unmark=false;
          Console.WriteLine(i.ToString());
          i=this.lbRun.Count();
        }
      }
      if(unmark) {
        for(int i=0;i<this.lbWhole.Count();i++) {
          // Only the first matching lbWhole row is unmarked; setting i to Count ends the scan.
          if((string)this.lbWhole.Get(i,0)+(string)this.lbWhole.Get(i,1)==tool+arg) {
            this.lbWhole.UnMark(i);
            i=this.lbWhole.Count();
          }
        }
      }
      ReGroup();
      this.lbWhole.Refresh();
      this.txtNoOfSelectedCmd.Text=this.lbRun.Items.Count.ToString();
    }
  }

  /// <summary>
  /// Returns false when the tool plus arguments already match any lbWhole row, so the same command
  /// line cannot be listed twice.
  /// </summary>
  public bool IsValid(Hashtable app) {
    string tool=(String)app["Tool"]+(String)app["Arguments"];
    for(int i=0;i<this.lbWhole.Count();i++) {
      if(tool ==(string)this.lbWhole.Get(i,0)+(string)this.lbWhole.Get(i,1)) {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Focus decides the direction: only Include is active for lbWhole, and the other list's
  /// selection is cleared so the buttons act on a single row.
  /// </summary>
  private void lbWhole_GotFocus(object sender, System.EventArgs e) {
    this.btnInclude.Enabled=true;
    this.btnExclude.Enabled=false;
    this.lbRun.SelectedIndex=-1;
    this.lbRun.Refresh();
  }

  private void lbRun_GotFocus(object sender, System.EventArgs e) {
    this.btnInclude.Enabled=false;
    this.btnExclude.Enabled=true;
    this.lbWhole.SelectedIndex=-1;
    this.lbWhole.Refresh();
  }

  private void lbWhole_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
    if(e.Button == System.Windows.Forms.MouseButtons.Right ) {
      // A right click first selects the row under the pointer, so the menu handlers act on that
      // row; IndexFromPoint gives -1 over empty space.
      this.lbWhole.SelectedIndex=lbWhole.IndexFromPoint(e.X,e.Y);
      this.muWhole.Show(this.lbWhole,new Point(e.X,e.Y));
    }
  }

  private void lbRun_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
    if(e.Button == System.Windows.Forms.MouseButtons.Right ) {
      this.lbRun.SelectedIndex=lbRun.IndexFromPoint(e.X,e.Y);
      this.muRun.Show(this.lbRun,new Point(e.X,e.Y));
    }
  }

  /// <summary>
  /// Rebuilds the run list from scratch in lbWhole's current display order, skipping group labels.
  /// Each row is added and marked only if its tool and all required files exist, using the same
  /// folder rule as btnInclude_Click.
  /// </summary>
  private void btnAll_Click(object sender, System.EventArgs e)  {
    this.lbRun.Items.Clear();
    int run_row;
    for(int i=0;i<this.lbWhole.Items.Count;i++) {
      if(!(this.lbWhole.IsGroupLabel(i))) {
        string path="\\bin\\";
        if((string)((Hashtable)this.lbWhole.Get(i,2))["OsDependence"]=="TRUE") {
          path+="WinXP\\";
        }

        if(File.Exists(Application.StartupPath+path+(string)this.lbWhole.Get(i,0))) {
          bool OK=true;
          ArrayList ary=(ArrayList)((Hashtable)this.lbWhole.Get(i,2))["Require"];
          foreach(object o in ary) {
            if(!File.Exists(Application.StartupPath+path+(string)o)) {
              OK=false;
            }
          }
          if(OK) {
            run_row=this.lbRun.NewRow();
            for(int j=0;j<this.lbRun.ColumnCount;j++) {
              this.lbRun.Set(run_row,j,this.lbWhole.Get(i,j));
            }
            this.lbWhole.Mark(i);
          }
        }
      }
    }
    ReGroup();
    Refresh();
    this.txtNoOfSelectedCmd.Text=this.lbRun.Items.Count.ToString();
  }

  private void btnNone_Click(object sender, System.EventArgs e)  {
    // Clears the run list and unmarks every lbWhole row, including group labels.
    this.lbRun.Items.Clear();
    for(int i=0;i<this.lbWhole.Items.Count;i++) {
      this.lbWhole.UnMark(i);
    }
    ReGroup();
    Refresh();
    this.txtNoOfSelectedCmd.Text=this.lbRun.Items.Count.ToString();
  }

  private void lbWhole_DoubleClick(object sender, System.EventArgs e) {
    this.btnInclude.PerformClick();
  }

  private void lbRun_DoubleClick(object sender, System.EventArgs e) {
    this.btnExclude.PerformClick();
  }

  /// <summary>
  /// Rebuilds both lists from ToolManager. Every Applications value becomes an lbWhole row; each
  /// RunningSequence name is looked up as an Applications key and added to lbRun only when found
  /// and when its files exist.
  /// </summary>
  private void Restore() {
    this.lbRun.Items.Clear();
    this.lbWhole.Items.Clear();

    foreach( Hashtable h in ToolManager.instance().Applications.Values) {
      int row=this.lbWhole.NewRow();
      this.lbWhole.Set(row,0,h["Tool"]);
      this.lbWhole.Set(row,1,h["Arguments"]);
      this.lbWhole.Set(row,2,h);
    }

    for(int i=0;i<ToolManager.instance().RunningSequence.Count;i++) {
      if(ToolManager.instance().Applications.ContainsKey(ToolManager.instance().RunningSequence[i])) {
        Hashtable h=(Hashtable)ToolManager.instance().Applications[ToolManager.instance().RunningSequence[i]];
        string path="\\bin\\";
        if((string)h["OsDependence"]=="TRUE") {
          path+="WinXP\\";
        }

        if(File.Exists(Application.StartupPath+path+(string)h["Tool"])) {
          bool OK=true;
          ArrayList ary=(ArrayList)h["Require"];
          foreach(object o in ary) {
            if(!File.Exists(Application.StartupPath+path+(string)o)) {
              OK=false;
            }
          }
          if(OK) {
            int run_row=this.lbRun.NewRow();
            this.lbRun.Set(run_row,0,h["Tool"]);
            this.lbRun.Set(run_row,1,h["Arguments"]);
            this.lbRun.Set(run_row,2,h);
          }
        }
      }
    }

    // Marks each lbWhole row that has a copy in lbRun, provided its tool exists in bin or in any
    // of the three per-OS folders. For two run rows with the same command line, the same lbWhole
    // row is found and marked twice.
    for(int i=0;i<this.lbRun.Items.Count;i++) {
      for(int j=0;j<this.lbWhole.Items.Count;j++) {
        if(
          File.Exists(Application.StartupPath+"\\bin\\"+(string)this.lbWhole.Get(j,0))
          ||	File.Exists(Application.StartupPath+"\\bin\\WinXP\\"+(string)this.lbWhole.Get(j,0))
          ||	File.Exists(Application.StartupPath+"\\bin\\Win2k\\"+(string)this.lbWhole.Get(j,0))
          ||	File.Exists(Application.StartupPath+"\\bin\\Win2k03\\"+(string)this.lbWhole.Get(j,0))
        ) {
          if((string)this.lbWhole.Get(j,0)+(string)this.lbWhole.Get(j,1)==(string)this.lbRun.Get(i,0)+(string)this.lbRun.Get(i,1)){
            this.lbWhole.Mark(j);
            j=this.lbWhole.Items.Count;
          }
        }
      }
    }

    this.Refresh();
  }


  private void btnOK_Click(object sender, System.EventArgs e) {
    ConfirmSequence();
    // Setting DialogResult on a modal form closes it and returns OK to the ShowDialog caller.
    this.DialogResult=System.Windows.Forms.DialogResult.OK;
  }

  /// <summary>
  /// Groups rows by the "Family" value in their Hashtable, using positions in names as group
  /// numbers.
  /// </summary>
  private class GroupByFamily:CustomizedListBox.Groups {
    public GroupByFamily() {
      names=new object[] { "network","process","services","users","password","policy","registry","log","file","memory","opt_tool","misc" };
    }

    /// <summary>
    /// Returns the position of the row's family in names. For example, "registry" gives 6; an
    /// unknown family gives 0 and lands in the "network" group.
    /// </summary>
    public override int Identify(int i) {
      for(int k=0;k<names.Length;k++) {
        if((string)((Hashtable)parent.Get(i,2))["Family"] == (string)names[k]) {
          return k;
        }
      }
      return 0;
    }
  }

  private class GroupBySelection:CustomizedListBox.Groups {
    public GroupBySelection() {
      names=new object[] { "Available","Selected" };
    }

    /// <summary>
    /// Marked rows (present in lbRun) go to group 1, "Selected", and all others to group 0.
    /// </summary>
    public override int Identify(int i) {
      if(parent.IsMarked(i)) {
        return 1;
      }
      return 0;
    }
  }

  private class SortByCommandlineDesc:CustomizedListBox.SortingCmp {
    /// <summary>
    /// Compares tool plus arguments with String.CompareTo and returns true when row i orders before
    /// row j.
    /// </summary>
    public override bool Compare(int i,int j) {
      if(((string)parent.Get(i,0)+(string)parent.Get(i,1)).CompareTo((string)parent.Get(j,0)+(string)parent.Get(j,1))<0) {
        return true;
      }
      return false;
    }
  }

  private class SortByCommandlineAsc:CustomizedListBox.SortingCmp {
    /// <summary>
    /// Returns true when row i's tool plus arguments orders after row j's.
    /// </summary>
    public override bool Compare(int i,int j) {
      if(((string)parent.Get(i,0)+(string)parent.Get(i,1)).CompareTo((string)parent.Get(j,0)+(string)parent.Get(j,1))>0) {
        return true;
      }
      return false;
    }
  }

  private void GroupByFamilyEvt(Object sender,System.EventArgs e) {
    // The three check marks are set so exactly one grouping item is checked, which is what ReGroup
    // relies on.
    this.muWhole.MenuItems[4].Checked=false;
    this.muWhole.MenuItems[5].Checked=true;
    this.muWhole.MenuItems[6].Checked=false;
    this.lbWhole.Group(new GroupByFamily());
    this.lbWhole.Refresh();
  }

  private void NoGroupEvt(Object sender,System.EventArgs e) {
    this.muWhole.MenuItems[4].Checked=true;
    this.muWhole.MenuItems[5].Checked=false;
    this.muWhole.MenuItems[6].Checked=false;
    this.lbWhole.UnGroup();
    this.lbWhole.Refresh();
  }

  private void GroupBySelectionEvt(Object sender,System.EventArgs e) {
    this.muWhole.MenuItems[4].Checked=false;
    this.muWhole.MenuItems[5].Checked=false;
    this.muWhole.MenuItems[6].Checked=true;
    this.lbWhole.Group(new GroupBySelection());
    this.lbWhole.Refresh();
  }

  private void SortByCommandlineDescEvt(Object sender, System.EventArgs e ) {
    // Sorting first removes grouping and checks No Grouping, so a later ReGroup calls UnGroup and
    // keeps the sorted rows ungrouped.
    this.muWhole.MenuItems[4].Checked=true;
    this.muWhole.MenuItems[5].Checked=false;
    this.muWhole.MenuItems[6].Checked=false;
    this.lbWhole.UnGroup();
    this.lbWhole.Sort(new SortByCommandlineDesc());
    this.lbWhole.Refresh();
  }

  private void SortByCommandlineAscEvt(Object sender, System.EventArgs e ) {
    this.muWhole.MenuItems[4].Checked=true;
    this.muWhole.MenuItems[5].Checked=false;
    this.muWhole.MenuItems[6].Checked=false;
    this.lbWhole.UnGroup();
    this.lbWhole.Sort(new SortByCommandlineAsc());
    this.lbWhole.Refresh();
  }

  private void ConfirmSequence() {
    // RunningSequence is rebuilt from lbRun in display order, one entry per row, so duplicated
    // rows give repeated entries.
    ToolManager.instance().RunningSequence.Clear();
    for(int i=0;i<this.lbRun.Count();i++) {
      string fileName=(string)((Hashtable)this.lbRun.Get(i,2))["FileName"];
      // The extension is removed, so "abc.xml" becomes "abc". Because the test is p>0, a name with
      // no dot, or with its only dot at position 0, is kept whole.
      int p=fileName.LastIndexOf(".");
      if(p>0) {
        fileName=fileName.Substring(0,p);
      }
      ToolManager.instance().RunningSequence.Add(fileName);
    }
  }

  private void btnSave_Click(object sender, System.EventArgs e)  {
    // The run list is pushed into RunningSequence before the save dialog opens.
    ConfirmSequence();

    frmSaveLoad f=new frmSaveLoad("","Save the Sequence",true);
    f.ShowInTaskbar=false;
    if(f.ShowDialog(this)== DialogResult.OK) {
      Global.SysLog.WriteLine("Save Running Order");
    }
  }

  private void btnLoad_Click(object sender, System.EventArgs e) {
    frmSaveLoad f=new frmSaveLoad("","Select A Sequence",false);
    f.ShowInTaskbar=false;
    if(f.ShowDialog(this)== DialogResult.OK) {
      // After a sequence is chosen, the applications are reloaded and both lists are rebuilt from
      // ToolManager's new state.
      ToolManager.instance().LoadApplications();
      Restore();
      Global.SysLog.WriteLine("Load Running Order");
    }
  }

  /// <summary>
  /// The handler writes nothing; the run order reaches RunningSequence only through OK or Save,
  /// while tool additions and removals were already written when they were made.
  /// </summary>
  private void btnCancel_Click(object sender, System.EventArgs e) {
  }

}
}
