namespace OBMEVAN.Access
{
    partial class ACCESSManagement
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.MenuPanelEx = new DevComponents.DotNetBar.PanelEx();
            this.UManagementtab = new DevExpress.XtraTab.XtraTabControl();
            this.TabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.TabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.TabPage3 = new DevExpress.XtraTab.XtraTabPage();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.panelEx2 = new DevComponents.DotNetBar.PanelEx();
            this.panelEx3 = new DevComponents.DotNetBar.PanelEx();
            this.panelEx4 = new DevComponents.DotNetBar.PanelEx();
            this.panelEx5 = new DevComponents.DotNetBar.PanelEx();
            this.panelEx6 = new DevComponents.DotNetBar.PanelEx();
            this.panel2 = new System.Windows.Forms.Panel();
            this.grd_view = new DevExpress.XtraGrid.GridControl();
            this.gridView4 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridControl2 = new DevExpress.XtraGrid.GridControl();
            this.gridUser = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.grd_brow = new DevExpress.XtraGrid.GridControl();
            this.grd_browview = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView3 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gccheck = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcPIN = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcPIN2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcCard = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcTemplate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcFace = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcDivceNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gCDeType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gCFileType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grdClmCheck = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn17 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn19 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn20 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grdClmCheckRight = new DevExpress.XtraGrid.Columns.GridColumn();
            this.column_noex = new DevExpress.XtraGrid.Columns.GridColumn();
            this.column_nameex = new DevExpress.XtraGrid.Columns.GridColumn();
            this.column_cardnoex = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn12 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gdName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn15 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn18 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gCDeviceType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gdFileType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.btnX1 = new DevComponents.DotNetBar.ButtonX();
            this.btnX3 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX1 = new DevComponents.DotNetBar.ButtonX();
            this.btn_query = new DevComponents.DotNetBar.ButtonX();
            this.btn_right = new DevComponents.DotNetBar.ButtonX();
            this.btn_rightAll = new DevComponents.DotNetBar.ButtonX();
            this.btn_left = new DevComponents.DotNetBar.ButtonX();
            this.btn_leftAll = new DevComponents.DotNetBar.ButtonX();
            this.buttonX2 = new DevComponents.DotNetBar.ButtonX();
            this.btnX2 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX4 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX3 = new DevComponents.DotNetBar.ButtonX();
            this.btx_Daochu = new DevComponents.DotNetBar.ButtonX();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lb_sourceColumns = new DevComponents.DotNetBar.LabelX();
            this.txtQuery = new System.Windows.Forms.TextBox();
            this.comBoxFileType = new System.Windows.Forms.ComboBox();
            this.rdbFP9 = new System.Windows.Forms.RadioButton();
            this.rdbFP10 = new System.Windows.Forms.RadioButton();
            this.MenuPanelEx.SuspendLayout();
            this.UManagementtab.SuspendLayout();
            this.TabPage1.SuspendLayout();
            this.TabPage2.SuspendLayout();
            this.TabPage3.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.panelEx2.SuspendLayout();
            this.panelEx3.SuspendLayout();
            this.panelEx4.SuspendLayout();
            this.panelEx5.SuspendLayout();
            this.panelEx6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // openFileDialog1
            this.openFileDialog1.FileName = "openFileDialog1";
            // MenuPanelEx
            this.MenuPanelEx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MenuPanelEx.Name = "MenuPanelEx";
            this.MenuPanelEx.Controls.Add(this.UManagementtab);
            // UManagementtab
            this.UManagementtab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UManagementtab.Name = "UManagementtab";
            this.UManagementtab.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { this.TabPage1, this.TabPage2, this.TabPage3 });
            //
            // Tab 1: read the U disk and import its personnel into the software
            //
            this.TabPage1.Name = "TabPage1";
            this.TabPage1.Text = "U盘导入";
            this.TabPage1.Controls.Add(this.grd_view);
            this.TabPage1.Controls.Add(this.panelEx3);
            // panelEx3
            this.panelEx3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelEx3.Height = 44;
            this.panelEx3.Name = "panelEx3";
            this.panelEx3.Controls.Add(this.btnX1);
            this.panelEx3.Controls.Add(this.btnX3);
            this.panelEx3.Controls.Add(this.buttonX1);
            this.panelEx3.Controls.Add(this.label6);
            // btnX1
            this.btnX1.Location = new System.Drawing.Point(10, 8);
            this.btnX1.Name = "btnX1";
            this.btnX1.Size = new System.Drawing.Size(100, 28);
            this.btnX1.Text = "读取U盘";
            this.btnX1.Click += new System.EventHandler(this.btnX1_Click);
            // btnX3
            this.btnX3.Location = new System.Drawing.Point(120, 8);
            this.btnX3.Name = "btnX3";
            this.btnX3.Size = new System.Drawing.Size(100, 28);
            this.btnX3.Text = "导入到软件";
            this.btnX3.Enabled = false;
            this.btnX3.Click += new System.EventHandler(this.btnX3_Click);
            // buttonX1
            this.buttonX1.Location = new System.Drawing.Point(230, 8);
            this.buttonX1.Name = "buttonX1";
            this.buttonX1.Size = new System.Drawing.Size(100, 28);
            this.buttonX1.Text = "删除";
            this.buttonX1.Click += new System.EventHandler(this.buttonX1_Click);
            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(350, 15);
            this.label6.Name = "label6";
            this.label6.Text = "没有检测到U盘";
            // grd_view
            this.grd_view.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grd_view.Name = "grd_view";
            this.grd_view.MainView = this.gridView4;
            // gridView2 is a second view of grd_view that is never shown.
            this.grd_view.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Grid.GridView[] { this.gridView4, this.gridView2 });
            // gridView4
            this.gridView4.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                this.gccheck, this.gcPIN, this.gcPIN2, this.gcName, this.gcCard, this.gcTemplate, this.gcFace, this.gcDivceNumber, this.gCDeType, this.gCFileType });
            this.gccheck.Name = "gccheck";
            this.gccheck.Caption = "选择";
            this.gccheck.Width = 40;
            this.gccheck.ColumnEdit = this.repositoryItemCheckEdit1;
            this.gccheck.VisibleIndex = 0;
            this.gcPIN.Name = "gcPIN";
            this.gcPIN.Caption = "用户ID";
            this.gcPIN.Width = 60;
            this.gcPIN.Visible = false;
            this.gcPIN2.Name = "gcPIN2";
            this.gcPIN2.Caption = "工号";
            this.gcPIN2.Width = 70;
            this.gcPIN2.VisibleIndex = 1;
            this.gcName.Name = "gcName";
            this.gcName.Caption = "姓名";
            this.gcName.Width = 80;
            this.gcName.VisibleIndex = 2;
            this.gcCard.Name = "gcCard";
            this.gcCard.Caption = "卡号";
            this.gcCard.Width = 80;
            this.gcCard.VisibleIndex = 3;
            this.gcTemplate.Name = "gcTemplate";
            this.gcTemplate.Caption = "指纹数";
            this.gcTemplate.Width = 50;
            this.gcTemplate.VisibleIndex = 4;
            this.gcFace.Name = "gcFace";
            this.gcFace.Caption = "面部数";
            this.gcFace.Width = 50;
            this.gcFace.VisibleIndex = 5;
            this.gcDivceNumber.Name = "gcDivceNumber";
            this.gcDivceNumber.Caption = "设备序列号";
            this.gcDivceNumber.Width = 110;
            this.gcDivceNumber.VisibleIndex = 6;
            this.gCDeType.Name = "gCDeType";
            this.gCDeType.Caption = "指纹版本";
            this.gCDeType.Width = 60;
            this.gCDeType.VisibleIndex = 7;
            this.gCFileType.Name = "gCFileType";
            this.gCFileType.Caption = "文件类型";
            this.gCFileType.Width = 60;
            this.gCFileType.VisibleIndex = 8;
            this.gridView4.Click += new System.EventHandler(this.gridView4_Click);
            this.gridView4.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView4_CustomDrawCell);
            this.gridView4.CustomDrawColumnHeader += new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(this.gridView4_CustomDrawColumnHeader);
            //
            // Tab 2: pick personnel and export them to the U disk
            //
            this.TabPage2.Name = "TabPage2";
            this.TabPage2.Text = "导出到U盘";
            this.TabPage2.Controls.Add(this.panelEx2);
            this.TabPage2.Controls.Add(this.panelEx6);
            this.TabPage2.Controls.Add(this.panelEx1);
            // panelEx1
            this.panelEx1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelEx1.Height = 44;
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Controls.Add(this.label2);
            this.panelEx1.Controls.Add(this.txtQuery);
            this.panelEx1.Controls.Add(this.btn_query);
            this.panelEx1.Controls.Add(this.lb_sourceColumns);
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 15);
            this.label2.Name = "label2";
            this.label2.Text = "查询条件:";
            // txtQuery
            this.txtQuery.Location = new System.Drawing.Point(90, 11);
            this.txtQuery.Name = "txtQuery";
            this.txtQuery.Size = new System.Drawing.Size(160, 22);
            // btn_query
            this.btn_query.Location = new System.Drawing.Point(260, 8);
            this.btn_query.Name = "btn_query";
            this.btn_query.Size = new System.Drawing.Size(80, 28);
            this.btn_query.Text = "查询";
            this.btn_query.Click += new System.EventHandler(this.btn_query_Click);
            // lb_sourceColumns
            this.lb_sourceColumns.AutoSize = true;
            this.lb_sourceColumns.Location = new System.Drawing.Point(360, 15);
            this.lb_sourceColumns.Name = "lb_sourceColumns";
            this.lb_sourceColumns.Text = "左侧: 可选人员    右侧: 要导出的人员";
            // panelEx2
            this.panelEx2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEx2.Name = "panelEx2";
            this.panelEx2.Controls.Add(this.grd_brow);
            this.panelEx2.Controls.Add(this.panel2);
            this.panelEx2.Controls.Add(this.gridControl2);
            // gridControl2
            this.gridControl2.Dock = System.Windows.Forms.DockStyle.Left;
            this.gridControl2.Width = 420;
            this.gridControl2.Name = "gridControl2";
            this.gridControl2.MainView = this.gridUser;
            this.gridControl2.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Grid.GridView[] { this.gridUser });
            // gridUser
            this.gridUser.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                this.grdClmCheck, this.gridColumn17, this.gridColumn19, this.gridColumn20 });
            this.grdClmCheck.Name = "grdClmCheck";
            this.grdClmCheck.Caption = "选择";
            this.grdClmCheck.Width = 40;
            this.grdClmCheck.ColumnEdit = this.repositoryItemCheckEdit1;
            this.grdClmCheck.VisibleIndex = 0;
            this.gridColumn17.Name = "gridColumn17";
            this.gridColumn17.Caption = "工号";
            this.gridColumn17.Width = 70;
            this.gridColumn17.VisibleIndex = 1;
            this.gridColumn19.Name = "gridColumn19";
            this.gridColumn19.Caption = "姓名";
            this.gridColumn19.Width = 90;
            this.gridColumn19.VisibleIndex = 2;
            this.gridColumn20.Name = "gridColumn20";
            this.gridColumn20.Caption = "卡号";
            this.gridColumn20.Width = 90;
            this.gridColumn20.VisibleIndex = 3;
            this.gridUser.Click += new System.EventHandler(this.gridView4_Click);
            this.gridUser.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView4_CustomDrawCell);
            this.gridUser.CustomDrawColumnHeader += new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(this.gridView4_CustomDrawColumnHeader);
            this.gridUser.DoubleClick += new System.EventHandler(this.gridUser_DoubleClick);
            // panel2
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Width = 64;
            this.panel2.Name = "panel2";
            this.panel2.Controls.Add(this.btn_right);
            this.panel2.Controls.Add(this.btn_rightAll);
            this.panel2.Controls.Add(this.btn_left);
            this.panel2.Controls.Add(this.btn_leftAll);
            // btn_right
            this.btn_right.Location = new System.Drawing.Point(8, 60);
            this.btn_right.Name = "btn_right";
            this.btn_right.Size = new System.Drawing.Size(48, 28);
            this.btn_right.Text = ">";
            this.btn_right.Click += new System.EventHandler(this.btn_right_Click);
            // btn_rightAll
            this.btn_rightAll.Location = new System.Drawing.Point(8, 100);
            this.btn_rightAll.Name = "btn_rightAll";
            this.btn_rightAll.Size = new System.Drawing.Size(48, 28);
            this.btn_rightAll.Text = ">>";
            this.btn_rightAll.Click += new System.EventHandler(this.btn_rightAll_Click);
            // btn_left
            this.btn_left.Location = new System.Drawing.Point(8, 140);
            this.btn_left.Name = "btn_left";
            this.btn_left.Size = new System.Drawing.Size(48, 28);
            this.btn_left.Text = "<";
            this.btn_left.Click += new System.EventHandler(this.btn_left_Click);
            // btn_leftAll
            this.btn_leftAll.Location = new System.Drawing.Point(8, 180);
            this.btn_leftAll.Name = "btn_leftAll";
            this.btn_leftAll.Size = new System.Drawing.Size(48, 28);
            this.btn_leftAll.Text = "<<";
            this.btn_leftAll.Click += new System.EventHandler(this.btn_leftAll_Click);
            // grd_brow
            this.grd_brow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grd_brow.Name = "grd_brow";
            this.grd_brow.MainView = this.grd_browview;
            this.grd_brow.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Grid.GridView[] { this.grd_browview });
            // grd_browview
            this.grd_browview.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                this.grdClmCheckRight, this.column_noex, this.column_nameex, this.column_cardnoex });
            this.grdClmCheckRight.Name = "grdClmCheckRight";
            this.grdClmCheckRight.Caption = "选择";
            this.grdClmCheckRight.Width = 40;
            this.grdClmCheckRight.ColumnEdit = this.repositoryItemCheckEdit1;
            this.grdClmCheckRight.VisibleIndex = 0;
            this.column_noex.Name = "column_noex";
            this.column_noex.Caption = "工号";
            this.column_noex.Width = 70;
            this.column_noex.VisibleIndex = 1;
            this.column_nameex.Name = "column_nameex";
            this.column_nameex.Caption = "姓名";
            this.column_nameex.Width = 90;
            this.column_nameex.VisibleIndex = 2;
            this.column_cardnoex.Name = "column_cardnoex";
            this.column_cardnoex.Caption = "卡号";
            this.column_cardnoex.Width = 90;
            this.column_cardnoex.VisibleIndex = 3;
            this.grd_browview.Click += new System.EventHandler(this.gridView4_Click);
            this.grd_browview.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView4_CustomDrawCell);
            this.grd_browview.CustomDrawColumnHeader += new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(this.gridView4_CustomDrawColumnHeader);
            // panelEx6
            this.panelEx6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelEx6.Height = 44;
            this.panelEx6.Name = "panelEx6";
            this.panelEx6.Controls.Add(this.label1);
            this.panelEx6.Controls.Add(this.comBoxFileType);
            this.panelEx6.Controls.Add(this.rdbFP9);
            this.panelEx6.Controls.Add(this.rdbFP10);
            this.panelEx6.Controls.Add(this.buttonX2);
            this.panelEx6.Controls.Add(this.btnX2);
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 15);
            this.label1.Name = "label1";
            this.label1.Text = "文件格式:";
            // comBoxFileType
            this.comBoxFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comBoxFileType.Items.AddRange(new object[] { ".U", ".DAT" });
            this.comBoxFileType.Location = new System.Drawing.Point(90, 11);
            this.comBoxFileType.Name = "comBoxFileType";
            this.comBoxFileType.Size = new System.Drawing.Size(80, 22);
            this.comBoxFileType.TextChanged += new System.EventHandler(this.comBoxFileType_TextChanged);
            // Mono raises no TextChanged when a drop-down list's selection changes; the handler is
            // idempotent, so running it for both events is harmless.
            this.comBoxFileType.SelectedIndexChanged += new System.EventHandler(this.comBoxFileType_TextChanged);
            // rdbFP9
            this.rdbFP9.AutoSize = true;
            this.rdbFP9.Location = new System.Drawing.Point(190, 12);
            this.rdbFP9.Name = "rdbFP9";
            this.rdbFP9.Text = "9.0指纹算法";
            // rdbFP10
            this.rdbFP10.AutoSize = true;
            this.rdbFP10.Checked = true;
            this.rdbFP10.Location = new System.Drawing.Point(300, 12);
            this.rdbFP10.Name = "rdbFP10";
            this.rdbFP10.Text = "10.0指纹算法";
            // buttonX2
            this.buttonX2.Location = new System.Drawing.Point(430, 8);
            this.buttonX2.Name = "buttonX2";
            this.buttonX2.Size = new System.Drawing.Size(100, 28);
            this.buttonX2.Text = "导出到U盘";
            this.buttonX2.Click += new System.EventHandler(this.buttonX2_Click);
            // btnX2
            this.btnX2.Location = new System.Drawing.Point(540, 8);
            this.btnX2.Name = "btnX2";
            this.btnX2.Size = new System.Drawing.Size(100, 28);
            this.btnX2.Text = "导出名单";
            this.btnX2.Click += new System.EventHandler(this.btnX2_Click);
            //
            // Tab 3: attendance logs read from the U disk
            //
            this.TabPage3.Name = "TabPage3";
            this.TabPage3.Text = "考勤记录";
            this.TabPage3.Controls.Add(this.panelEx5);
            this.TabPage3.Controls.Add(this.panelEx4);
            // panelEx4
            this.panelEx4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelEx4.Height = 44;
            this.panelEx4.Name = "panelEx4";
            this.panelEx4.Controls.Add(this.buttonX4);
            this.panelEx4.Controls.Add(this.buttonX3);
            this.panelEx4.Controls.Add(this.btx_Daochu);
            // buttonX4
            this.buttonX4.Location = new System.Drawing.Point(10, 8);
            this.buttonX4.Name = "buttonX4";
            this.buttonX4.Size = new System.Drawing.Size(110, 28);
            this.buttonX4.Text = "读取U盘记录";
            this.buttonX4.Click += new System.EventHandler(this.buttonX4_Click);
            // buttonX3
            this.buttonX3.Location = new System.Drawing.Point(130, 8);
            this.buttonX3.Name = "buttonX3";
            this.buttonX3.Size = new System.Drawing.Size(100, 28);
            this.buttonX3.Text = "删除";
            this.buttonX3.Click += new System.EventHandler(this.buttonX3_Click);
            // btx_Daochu
            this.btx_Daochu.Location = new System.Drawing.Point(240, 8);
            this.btx_Daochu.Name = "btx_Daochu";
            this.btx_Daochu.Size = new System.Drawing.Size(100, 28);
            this.btx_Daochu.Text = "导出";
            this.btx_Daochu.Click += new System.EventHandler(this.btx_Daochu_Click);
            // panelEx5
            this.panelEx5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEx5.Name = "panelEx5";
            this.panelEx5.Controls.Add(this.gridControl1);
            // gridControl1
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.MainView = this.gridView3;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Grid.GridView[] { this.gridView3 });
            // gridView3
            this.gridView3.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                this.gridColumn12, this.gdName, this.gridColumn15, this.gridColumn18, this.gridColumn11, this.gCDeviceType, this.gdFileType });
            this.gridColumn12.Name = "gridColumn12";
            this.gridColumn12.Caption = "工号";
            this.gridColumn12.Width = 70;
            this.gridColumn12.VisibleIndex = 0;
            this.gdName.Name = "gdName";
            this.gdName.Caption = "姓名";
            this.gdName.Width = 80;
            this.gdName.VisibleIndex = 1;
            this.gridColumn15.Name = "gridColumn15";
            this.gridColumn15.Caption = "时间";
            this.gridColumn15.Width = 130;
            this.gridColumn15.VisibleIndex = 2;
            this.gridColumn18.Name = "gridColumn18";
            this.gridColumn18.Caption = "验证方式";
            this.gridColumn18.Width = 80;
            this.gridColumn18.VisibleIndex = 3;
            this.gridColumn11.Name = "gridColumn11";
            this.gridColumn11.Caption = "设备";
            this.gridColumn11.Width = 100;
            this.gridColumn11.VisibleIndex = 4;
            this.gCDeviceType.Name = "gCDeviceType";
            this.gCDeviceType.Caption = "设备类型";
            this.gCDeviceType.Width = 60;
            this.gCDeviceType.VisibleIndex = 5;
            this.gdFileType.Name = "gdFileType";
            this.gdFileType.Caption = "文件类型";
            this.gdFileType.Width = 60;
            this.gdFileType.VisibleIndex = 6;
            // ACCESSManagement
            this.ClientSize = new System.Drawing.Size(960, 600);
            this.Controls.Add(this.MenuPanelEx);
            this.Name = "ACCESSManagement";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "U盘管理";
            this.Load += new System.EventHandler(this.ACCESSManagement_Load);
            this.panel2.ResumeLayout(false);
            this.panelEx6.ResumeLayout(false);
            this.panelEx6.PerformLayout();
            this.panelEx5.ResumeLayout(false);
            this.panelEx4.ResumeLayout(false);
            this.panelEx3.ResumeLayout(false);
            this.panelEx3.PerformLayout();
            this.panelEx2.ResumeLayout(false);
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.TabPage3.ResumeLayout(false);
            this.TabPage2.ResumeLayout(false);
            this.TabPage1.ResumeLayout(false);
            this.UManagementtab.ResumeLayout(false);
            this.MenuPanelEx.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
