/*
 * Declares the controls, lookup tables and native entry points of a WinForms access-management
 * form built on a DotNetBar Office2007 form with DevExpress grids and tabs, along with its
 * disposal. The grid, tab, button and radio fields hold the form's controls. The dictionaries key
 * face and fingerprint data by a string, with an inner integer key per item, or map an integer to
 * a string. Two static externs bind routines in plcommpro.dll that move data between strings and
 * raw byte buffers.
 */
using DevComponents.DotNetBar;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTab;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OBMEVAN.Data.BLL.UDisk;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Access
{
    public partial class ACCESSManagement : Office2007Form
    {
        /// <summary>
        /// Container for designer-created components; Dispose releases it only when it is non-null.
        /// </summary>
        private IContainer components;
        private OpenFileDialog openFileDialog1;
        private XtraTabPage TabPage3;
        private PanelEx panelEx5;
        private GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView3;
        private GridColumn gdName;
        private GridColumn gridColumn15;
        private GridColumn gridColumn18;
        private GridColumn gridColumn11;
        private PanelEx panelEx4;
        private ButtonX btx_Daochu;
        private ButtonX buttonX1;
        private ButtonX buttonX3;
        private ButtonX buttonX4;
        private XtraTabPage TabPage2;
        private PanelEx panelEx2;
        private GridControl gridControl2;
        private DevExpress.XtraGrid.Views.Grid.GridView gridUser;
        private GridColumn gridColumn17;
        private GridColumn gridColumn19;
        private GridColumn gridColumn20;
        private GridControl grd_brow;
        private DevExpress.XtraGrid.Views.Grid.GridView grd_browview;
        private GridColumn column_noex;
        private GridColumn column_nameex;
        private GridColumn column_cardnoex;
        private PanelEx panelEx1;
        private ButtonX buttonX2;
        private ButtonX btnX2;
        private TextBox txtQuery;
        private Label label2;
        private ButtonX btn_query;
        private ButtonX btn_right;
        private ButtonX btn_leftAll;
        private ButtonX btn_left;
        private ButtonX btn_rightAll;
        private LabelX lb_sourceColumns;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView4;
        private GridColumn gcPIN;
        private GridColumn gcName;
        private GridColumn gcCard;
        private GridColumn gcTemplate;
        private GridControl grd_view;
        private XtraTabPage TabPage1;
        public PanelEx MenuPanelEx;
        private Label label6;
        private PanelEx panelEx3;
        private ButtonX btnX3;
        private ButtonX btnX1;
        private Panel panel2;
        private XtraTabControl UManagementtab;
        private GridColumn gridColumn12;
        private GridColumn gcDivceNumber;
        private GridColumn gccheck;
        private GridColumn gcFace;
        private GridColumn gcPIN2;
        private GridColumn gCDeviceType;
        private GridColumn gCDeType;
        private GridColumn gCFileType;
        private ComboBox comBoxFileType;
        private PanelEx panelEx6;
        private Label label1;
        private RadioButton rdbFP9;
        private RadioButton rdbFP10;
        private GridColumn gdFileType;
        private GridColumn grdClmCheck;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private GridColumn grdClmCheckRight;

        private string[] verifyTypes;
        private string[] verifyTypes0;
        /// <summary>
        /// Looks up a string by an integer key.
        /// </summary>
        private Dictionary<int, string> dicUID_Pin_Std;
        private Dictionary<string, UserInfo> dicPin_User_Imported;
        /// <summary>
        /// Outer key is a string; each inner dictionary holds FaceTemp records keyed by an integer
        /// ID, so each outer entry can hold several faces.
        /// </summary>
        private Dictionary<string, Dictionary<int, FaceTemp>> STDdicPin_dicFaceId_Face;
        private Dictionary<string, Dictionary<int, FaceTemp>> PullDicPin_dicFaceId_Face;
        /// <summary>
        /// Same two-level shape as the face tables, but holds fingerprint Template records per
        /// integer ID.
        /// </summary>
        private Dictionary<string, Dictionary<int, Template>> dicPin_dicFingerId_FP;
        private bool isFp10;

        private List<Template> lstAllTemplate;
        private UDiskBll udiskBll;
        private bool isDouble;
        /// <summary>
        /// The byte is passed by ref, so native code gets that byte's address. Passing the first
        /// element of a byte array lets it read the whole array up to Datalen bytes.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern int BufferToProtocolData(string ProStruct, ref byte Buffer, int Datalen);
        /// <summary>
        /// Takes data text, a structure string and a table name, with the byte buffer again reached
        /// through a ref to one byte.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern int ProtocolDataToBuffer(ref byte Buffer, string Datas, string ProStruct, string TableName);

        /// <summary>
        /// Managed components are freed only when disposing is true, not during finalization.
        /// base.Dispose still runs in both cases so the form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
