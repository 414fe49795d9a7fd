/*
 * Holds the state and child-control references of the main ribbon form, plus three user32 imports
 * for native window work. None of the fields gets a value here, so until the class's methods
 * assign them, references are null, flags false, ResultCode zero and handles IntPtr.Zero. The
 * native calls follow a fixed order: GetSystemMenu must run first to yield the window-menu handle.
 * EnableMenuItem then takes that handle with MenuCloseCommand and either MenuEnabled or MenuGrayed
 * to switch the Close command. GetWindowRect works alone and reports the window's bounds in screen
 * coordinates.
 */
namespace App.Menus {

    internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm {

        internal ExternalAppHost AppInfo;

        /// <summary>
        /// Starts false and is not set here, so code that reads it before any assignment sees
        /// false, the same as IsLicensed.
        /// </summary>
        internal bool IsConnected;

        internal bool IsLicensed;

        internal bool RefreshRequired, VoucherPending;

        /// <summary>
        /// Both handles start as IntPtr.Zero, the null window handle, so comparing against
        /// IntPtr.Zero shows whether either has been set yet.
        /// </summary>
        internal System.IntPtr HostedFormHandle, BalloonHandle;

        private bool isUpdating;

        internal System.ComponentModel.BackgroundWorker SplashWorker;

        private bool isRefreshing;

        /// <summary>
        /// Defaults to zero until assigned, so zero is also what a reader sees if nothing has
        /// stored a result.
        /// </summary>
        internal int ResultCode;

        internal bool SkipLayout;

        internal LogoSplash SplashWindow;

        private bool isDragging;

        private bool isInitialized;

        internal string statusText;

        /// <summary>
        /// Static, so a single array is shared by every instance of the form rather than held per
        /// window; it remains null until assigned.
        /// </summary>
        private static string[] commandArgs;

        private TorlevikVirtualUI.VirtualUI virtualUi;

        private System.Drawing.Font defaultFont;

        private bool errorReported;

        private System.ComponentModel.IContainer components;

        private DevComponents.DotNetBar.Office2007StartButton startButton;

        private DevComponents.DotNetBar.ItemContainer fileMenuContainer;

        private DevComponents.DotNetBar.ItemContainer recentContainer;

        private DevComponents.DotNetBar.ItemContainer toolsContainer;

        private DevComponents.DotNetBar.LabelItem versionLabel;

        private DevComponents.DotNetBar.ItemContainer helpContainer;

        private DevComponents.DotNetBar.ButtonItem exitButton;

        private DevComponents.DotNetBar.QatCustomizeItem quickAccessCustomize;

        private MenuEntry menuImport;

        private MenuEntry menuExport;

        private MenuEntry menuBackup;

        private MenuEntry menuRestore;

        private MenuEntry closeAction;

        private MenuEntry menuUsers;

        private MenuEntry helpAction;

        private MenuEntry aboutAction;

        private MenuEntry exitAction;

        private MenuEntry menuLabels;

        private MenuEntry menuLoadDbf;

        private MenuEntry findAction;

        private RibbonBarCleaner homePage;

        private RibbonBarCleaner reportTabDefinition;

        private RibbonBarCleaner reportPage;

        internal System.Windows.Forms.TextBox searchBox;

        private DevComponents.DotNetBar.ButtonItem filterButton;

        private DevComponents.DotNetBar.ButtonItem sortButton;

        private DevComponents.DotNetBar.ButtonItem groupButton;

        private DevComponents.DotNetBar.ButtonItem viewButton;

        internal System.Windows.Forms.Panel ContentPanel;

        private MenuEntry menuActivate;

        private MenuEntry menuDeactivate;

        private MenuEntry jumpAction;

        internal System.Windows.Forms.Timer ActivationTimer;

        private DevComponents.DotNetBar.DotNetBarManager barManager;

        private DevComponents.DotNetBar.RibbonTabItem homeTab;

        private DevComponents.DotNetBar.ButtonX searchButton;

        internal DevComponents.DotNetBar.RibbonControl MainRibbon;

        private DevComponents.DotNetBar.ButtonItem LanguageButton;

        private DevComponents.DotNetBar.ButtonItem ReportsMenuItem;

        internal DevComponents.DotNetBar.ProgressBarItem progressBar;

        internal MenuEntry ExpandableItem;

        internal LocalizedTabItem HomeTab;

        internal LocalizedTabItem ReportsTab;

        internal LocalizedTabItem ToolsTab;

        internal LocalizedTabItem ModuleMenu;

        internal DevComponents.DotNetBar.LabelItem StatusLabel;

        internal DevComponents.DotNetBar.ButtonItem StartupItem;

        internal DevComponents.DotNetBar.GalleryContainer themeGallery;

        internal DevComponents.DotNetBar.ButtonItem ToolButtonA;

        internal DevComponents.DotNetBar.ButtonItem ToolButtonB;

        internal DevComponents.DotNetBar.ButtonItem ExitItem;

        internal DevComponents.DotNetBar.ButtonItem ExportButton;

        private DevComponents.DotNetBar.DockSite dockTop;

        private DevComponents.DotNetBar.DockSite dockBottom;

        private DevComponents.DotNetBar.DockSite dockLeft;

        private DevComponents.DotNetBar.DockSite dockRight;

        internal DevComponents.DotNetBar.ButtonItem helpButton;

        private MenuEntry backAction;

        private MenuEntry forwardAction;

        internal System.ComponentModel.BackgroundWorker exportWorker;

        private DevComponents.DotNetBar.ButtonX cancelButton;

        private DevComponents.DotNetBar.RibbonPanel homePanel;

        internal DevComponents.DotNetBar.ButtonX confirmButton;

        internal TabPanel Guard;

        internal System.Windows.Forms.Timer RefreshTimer;

        private DevComponents.DotNetBar.ButtonItem checkItem;

        internal DevComponents.DotNetBar.ButtonItem ConnectButton;

        private MenuEntry deleteAction;

        private MenuEntry renameAction;

        private MenuEntry copyAction;

        private MenuEntry pasteAction;

        private MenuEntry moveAction;

        private MenuEntry selectAction;

        private DevComponents.DotNetBar.ButtonItem SaveLayoutItem;

        private MenuEntry sortAction;

        private DevComponents.DotNetBar.ButtonItem filterItem;

        private DevComponents.DotNetBar.ButtonItem groupItem;

        private DevComponents.DotNetBar.ButtonItem viewItem;

        private DevComponents.DotNetBar.ButtonItem DisconnectButton;

        private DevComponents.DotNetBar.ButtonItem printButton;

        private DevComponents.DotNetBar.ButtonItem shareButton;

        internal System.Windows.Forms.PictureBox logoBox;

        internal System.Windows.Forms.Timer fadeTimer;

        internal System.Windows.Forms.Label versionText;

        internal DevComponents.DotNetBar.BalloonTip tipBalloon;

        private DevComponents.DotNetBar.StyleManager styleManager;

        private DevComponents.DotNetBar.ButtonItem settingsButton;

        private MenuEntry backupAction;

        private System.Windows.Forms.Timer SyncTimer;

        internal DevComponents.DotNetBar.LabelItem progressLabel;

        internal DevComponents.DotNetBar.LabelItem SecondaryLabel;

        internal DevComponents.DotNetBar.Bar MainBar;

        internal TorlevikUi.AnimGif.sqlstatus StatusAnimation;

        internal System.Windows.Forms.PictureBox LogoPicture;

        private DevComponents.DotNetBar.PanelEx NoticePanel;

        internal DevComponents.DotNetBar.LabelItem TertiaryLabel;

        internal DevComponents.DotNetBar.Bar CountdownBar;

        private DevComponents.DotNetBar.ButtonItem defaultStyleItem;

        internal System.Windows.Forms.Timer JobsTimer;

        internal System.Windows.Forms.Timer MailTimer;

        private DevComponents.DotNetBar.ButtonItem closeButton;

        private System.Windows.Forms.Panel contentPanel;

        private System.Windows.Forms.Label CaptionLabel;

        internal System.Windows.Forms.Label hintLabel;

        internal TorlevikUi._BaseClasses.FlatProgressBar progressBar2;

        internal DevComponents.DotNetBar.ButtonItem DevicesMenuItem;

        private DevComponents.DotNetBar.SwitchButtonItem TouchSwitch;

        /// <summary>
        /// 61536 is 0xF060, the Win32 SC_CLOSE identifier for the Close item of a window menu. The
        /// flags passed with it carry no MF_BYPOSITION bit, so EnableMenuItem treats it as a
        /// command identifier rather than a position.
        /// </summary>
        private const int MenuCloseCommand = 61536;

        /// <summary>
        /// Matches Win32 MF_ENABLED, so passing it to EnableMenuItem makes the item selectable
        /// again.
        /// </summary>
        private const int MenuEnabled = 0;

        /// <summary>
        /// Matches Win32 MF_GRAYED. Greying the SC_CLOSE item also disables the close button in the
        /// window's title bar.
        /// </summary>
        private const int MenuGrayed = 1;

        /// <summary>
        /// With revert false, this returns a handle to the window menu that can be modified. With
        /// true, it restores the default menu and returns zero, so callers that want to grey Close
        /// must pass false.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
        private static extern System.IntPtr GetSystemMenu(System.IntPtr hWnd, bool revert);

        /// <summary>
        /// Writes the window's bounding rectangle in screen coordinates into the out struct, so
        /// Insets must be laid out as four 32-bit integers: left, top, right, bottom. A false
        /// return means failure, and SetLastError lets Marshal.GetLastWin32Error read the reason
        /// afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowRect", SetLastError = true)]
        private static extern bool GetWindowRect(System.IntPtr hWnd, out StarterMainForm.Insets rect);

        /// <summary>
        /// Returns the item's previous state, with the MF_ENABLED or MF_GRAYED bits, or -1 when the
        /// menu has no item with that identifier, so a -1 result shows the handle's menu lacks a
        /// Close command.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
        private static extern int EnableMenuItem(System.IntPtr hMenu, int itemId, int enable);
    }
}
