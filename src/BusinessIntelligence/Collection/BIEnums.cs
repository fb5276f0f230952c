/*
 * Declares fixed integer codes for tracking data: device product types, user behaviors, pages and
 * modules, subjects, and default application ids, each as a separate enum in one namespace. Every
 * member carries an explicit value, so a member's meaning rests on its number, not its position.
 * Reordering lines changes nothing, but renumbering a member changes what any stored or sent
 * integer maps to. Nothing here holds state or runs code; the enums are plain vocabularies for
 * callers to set on records.
 */
namespace BusinessIntelligence.Collection
{
    /// <summary>
    /// Values are sparse (0, 3, 10, 13, 30, 31, 32), so a new member must pick an unused number.
    /// PRODUCT_TYPE_UNKNOWN is 0, which is what an unassigned field of this type holds. Casting an
    /// unlisted integer such as 5 gives an unnamed value, not an exception.
    /// </summary>
    public enum BITrackingProductTypes
    {
        PRODUCT_TYPE_UNKNOWN = 0,
        PRODUCT_TYPE_DESKTOP = 3,
        PRODUCT_TYPE_NOTEBOOK = 10,
        PRODUCT_TYPE_ALL_IN_ONE = 13,
        PRODUCT_TYPE_TABLET = 30,
        PRODUCT_TYPE_CONVERTIBLE = 31,
        PRODUCT_TYPE_DETACHABLE = 32
    }
}

namespace BusinessIntelligence.Collection
{
    /// <summary>
    /// Values run without gaps from Unknown at 0 to Set at 23, so a field left at its default reads
    /// as Unknown. Some pairs split one idea into start and end codes, such as EnterPage 15 with
    /// ExitPage 16 and EnterFunc 17 with ExitFunc 18, alongside the single Exit at 13.
    /// </summary>
    public enum BI_BEHAVIOR {              
            Unknown = 0 ,//初始化值
            View = 1 ,//進頁面
            Hover = 2 ,//滑鼠移動到按鈕上
            Click = 3 ,//點擊
            Download = 4 ,//執行下載按鈕
            Launch = 5 ,//啟動
            Login = 6 ,//登入
            Logout = 7 ,//登出
            FirstLaunch = 8 ,//初次啟動
            Relaunch = 9 ,//再啟動
            Suspending = 10 ,//退出程式
            InstallSuccess = 11 ,//安裝成功
            Timing = 12,//計時功能
            Exit = 13,//進出頁面
            UninstallUAP = 14 ,//移除應用程式
            EnterPage = 15 ,//進入頁面
            ExitPage = 16 ,//離開頁面
            EnterFunc = 17,//進入功能
            ExitFunc = 18,//離開功能
            ErrorLog = 19,//錯誤
            InfoLog = 20,//訊息
            Uninstall = 21,//解除安裝
            Active = 22, //活動
            Set = 23//設置
    }
}

 
namespace BusinessIntelligence.Collection
{
    /// <summary>
    /// Codes are grouped into numeric bands, not a running sequence. The first block is 0 to 10,
    /// then bands start at 150, 201, 300, 401, 451, 481, 501, 601, 700, 800, 901, 1001, 1101 and
    /// 1200, and the last family uses 10000 and above. A code's band alone tells which area it
    /// belongs to.
    /// </summary>
    public enum  BI_PAGES
    {
        UNKNOWN = 0 ,//初始化值
        OOBE_API=1,//第一次使用
        STORE_HOMEPAGE = 2 ,//應用程式封面
        CAROUSEL = 3 ,//輪播
        EXCLUSIVES = 4 ,//推薦
        APP_COLLECTIONS = 5 ,//分類
        APP_SUBPAGE = 6 ,//應用程式副頁面
        SETTING_PAGE = 7 ,//設定
        SEARCH_PAGE = 8 ,//搜尋
        ACCOUNT = 9 ,//帳戶
        HISTORY = 10,//歷史

        MYASUS_APPSTORE_HOME = 150 ,//myasus_應用程式_封面
        MYASUS_APPSTORE_CAROUSEL_AREA = 151 ,//myasus_應用程式_輪播區
        MYASUS_APPSTORE_EXCLUSIVES_AREA = 152 ,//myasus_應用程式_精選區
        MYASUS_APPSTORE_APP_DETAIL = 153 ,//myasus_應用程式_應用程式詳細介紹
        MYASUS_APPSTORE_SEARCH = 154 ,//myasus_應用程式_搜尋區
        MYASUS_APPSTORE_APP_HISTORY = 155 ,//myasus_應用程式_應用程式歷史區

        MyBRIVERIA_CUSTOMER_SUPPORT_MAIN = 201 ,//myasus_顧客服務_顧客服務區
        MYASUS_CUSTOMER_CONTACTASUS = 202 ,//myasus_顧客服務_聯繫客服
        MYASUS_CUSTOMER_REPAIR_SERVICE = 203 ,//myasus_顧客服務_維修服務

        MYASUS_SWMGER_SERVICE_WU = 300 ,//myasus_軟體管理_Windows更新
        MYASUS_SWMGER_SERVICE_GB = 301 ,//myasus_軟體管理_禮物盒
        MYASUS_SWMGER_SERVICE_ALU = 302 ,//myasus_軟體管理_軟體更新

        /// <summary>
        /// This area shares the hundreds digit and the tens split it further: 401 to 403 cover
        /// packages, 451 to 453 cover drivers, and 481 stands apart for the no-update case.
        /// </summary>
        MYASUS_ALU_PACKAGE_UPDATE = 401 ,//myasus_軟體管理_軟體更新_套件更新
        MYASUS_ALU_PACKAGE_AVAILABLE_AREA = 402 ,//myasus_軟體管理_軟體更新_套件可查看的區域。
        MYASUS_ALU_PACKAGE_HISTORY_AREA = 403 ,//myasus_軟體管理_軟體更新_套件歷史區域。

        MYASUS_ALU_DRIVER_UPDATE = 451 ,//myasus_軟體管理_軟體更新_驅動程式更新
        MYASUS_ALU_DRIVER_AVAILABLE_AREA = 452 ,//myasus_軟體管理_軟體更新_驅動程式可查看的區域。
        MYASUS_ALU_DRIVER_HISTORY_AREA = 453 ,//myasus_軟體管理_軟體更新_ 驅動程式歷史區域。

        MYASUS_ALU_NO_UPDATE_AND_LOG = 481 ,//myasus_軟體管理_軟體更新_無可用之更新項目。

        MYASUS_MAIN = 501 ,//myasus_首頁_myasus首頁。

        MYASUS_SYS_DIAGNOSIS_MAIN = 601 ,//myasus_系統診斷_首頁。
        MYASUS_SYS_DIAGNOSIS_REPORT = 602 ,//myasus_系統診斷_報告
        MYASUS_SYS_DIAGNOSIS_FINSH = 603 ,//myasus_系統診斷_系統診斷完成。               

        MYASUS_HARDWARE_MAIN = 700 ,//myasus_硬體調整_硬體調整。
        MYASUS_OPTIMIZATION_HW_SETTINGS = 701 ,//myasus_系統效能最佳化_電源及聲光切換。

        MYASUS_SETTINGS = 800 ,//myasus_設定_設定選單
        MYASUS_SETTING_GENERAL = 801 ,//myasus_設定_設定_一般設定。
        MYASUS_SETTING_ABOUT = 802 ,//myasus_設定_設定_關於my BRIVERIA。

        MYASUS_MESSAGE_NEWS = 901 ,//myasus_訊息中心_最新消息。

        MYASUS_MEMBER_CENTER_ACCOUNT = 1001 ,//myasus_會員中心_會員中心區域。
        MYASUS_MEMBER_CENTER_PRODUCT = 1002 ,//myasus_會員中心_產品管理區域。

        MYASUS_TOTURIAL_MAIN = 1101 ,//myasus_介紹及教學_介紹及教學選單。

        MYASUS_HELLO = 1200,//myasus_HELLO
        MYASUS_HELLO_COMPLETE = 1201,
        MYASUS_HELLO_INCOMPLETE = 1202,

        /// <summary>
        /// From here codes sit in steps of 100 per feature, for example 11000 to 11007, 11100 to
        /// 11104 and 11200 to 11206. This leaves room to add members inside each step without
        /// colliding with the next feature.
        /// </summary>
        SCREENXPERT_SCREENPAD_NAVIGATION_HANDLE = 10000,
        SCREENXPERT_SCREENPAD_BRIGHTNESS_MODULE = 10001,
        SCREENXPERT_SCREENPAD_NAVIGATION_SETTINGS = 10002,
        SCREENXPERT_SCREENPAD_WALLPAPER_MODULE = 10003,
        //Module.
        SCREENXPERT_SCREENPAD_LAUNCHER_PIN_UNPIN_MODULE = 10010,
        SCREENXPERT_SCREENPAD_TASKVIEW_MODULE = 10011,
        SCREENXPERT_SCREENPAD_WINDOWMOVER_MODULE = 10012,
        SCREENXPERT_SCREENPAD_MODESWITCH_MODULE = 10013,
        //Service.
        SCREENXPERT_SCREENPAD_SERVICE_RESUME_REBOOT = 10050,
        SCREENXPERT_SCREENPAD_SERVICE_F6=10051,
        SCREENXPERT_SCREENPAD_SERVICE_MONITOR = 10052,
        SCREENXPERT_QUICKKEYS_LAUNCHAPP = 11000,
        SCREENXPERT_QUICKKEYS_GROUP_USE = 11001,
        SCREENXPERT_QUICKKEYS_GROUP_KEY_EDIT = 11002,
        SCREENXPERT_QUICKKEYS_GROUP_ADD_KEY_EDIT = 11003,
        SCREENXPERT_QUICKKEYS_GROUP_MODIFY_KEY_EDIT = 11004,
        SCREENXPERT_QUICKKEYS_LINK_AND_UNLINK_APP = 11005,
        SCREENXPERT_QUICKKEYS_GROUP_LIST = 11006,
        SCREENXPERT_QUICKKEYS_ERROR_LOG = 11007,
        SCREENXPERT_OFFICE_PPT_MAIN=11100,
        SCREENXPERT_OFFICE_PPT_NAVIGATION = 11101,
        SCREENXPERT_OFFICE_PPT_FUNC_NORMAL = 11102,
        SCREENXPERT_OFFICE_PPT_FUNC_PICTURE = 11103,
        SCREENXPERT_OFFICE_PPT_EXCEPTION = 11104,
        SCREENXPERT_OFFICE_WORD_MAIN = 11200,
        SCREENXPERT_OFFICE_WORD_NAVIGATION = 11201,
        SCREENXPERT_OFFICE_WORD_FUNC_HOME = 11202,
        SCREENXPERT_OFFICE_WORD_FUNC_INSERT = 11203,
        SCREENXPERT_OFFICE_WORD_FUNC_VIEW = 11204,
        SCREENXPERT_OFFICE_WORD_FUNC_PICTURE = 11205,
        SCREENXPERT_OFFICE_WORD_EXCEPTION = 11206,
        SCREENXPERT_OFFICE_EXCEL_MAIN = 11300,
        SCREENXPERT_OFFICE_EXCEL_NAVIGATION = 11301,
        SCREENXPERT_OFFICE_EXCEL_FUNC_HOME = 11302,
        SCREENXPERT_OFFICE_EXCEL_FUNC_FORMULA = 11303,
        SCREENXPERT_OFFICE_EXCEL_FUNC_FREEZE = 11304,
        SCREENXPERT_OFFICE_EXCEL_EXCEPTION = 11305,
        SCREENXPERT_HANDWRITING_LANG_SET_START = 11400,
        SCREENXPERT_HANDWRITING_MAIN         = 11401,
        SCREENXPERT_HANDWRITING_LANG_SET     = 11402,
        SCREENXPERT_HANDWRITING_ERROR_LOG    = 11403,
        SCREENXPERT_NUMBERPAD=11500,
        SCREENXPERT_ASUSBRIDGE_BRIDGE_SERVICE=11600,
        SCREENXPERT_BRIVERIA_FEATURESERVICE_ERROR_LOG = 11700,
        SCREENXPERT_BRIVERIA_INITIAL_SERVICE=11800,
    }
}

namespace BusinessIntelligence.Collection
{
    /// <summary>
    /// Subject codes form their own scheme: 0 to 5, then 100 to 111, then 1000 upward in steps of
    /// 10. No code in this file links a subject value to the matching BI_PAGES band.
    /// </summary>
    public enum BI_SUBJECTS
    {
        UNKNOWN = 0 ,
        GIFTBOX_UWP = 1 ,
        GIFTBOX_SERVICE = 2 ,
        GIFTBOX_STORE_APP = 3 ,
        HELLO_API = 4,
        ALU_WIN32 = 5,

        MYASUS_APPSTORE = 100 ,
        MYASUS_CUSTOMER_SUPPORT = 101 ,
        MYASUS_SWMGR_SERVICE = 102 ,
        MYASUS_ALU = 103 ,
        MYASUS_MAIN = 104 ,
        MYASUS_SYS_DIAGNOSIS = 105 ,
        MYASUS_OPTIMIZATION = 106 ,
        MYASUS_SETTING = 107 ,
        MYASUS_MESSAGE_CENTER = 108 ,
        MYASUS_ACCOUNT_CENTER = 109 ,
        MYASUS_TOTURIAL = 110 ,
        MYASUS_HELLO = 111,
        SCREENXPERT_SCREENPAD = 1000,
        SCREENXPERT_LIBRA = 1010,
        SCREENXPERT_PRECOG = 1020,
        SCREENXPERT_QUICKKEYS = 1100,
        SCREENXPERT_OFFICE_PPT = 1110,
        SCREENXPERT_OFFICE_WORD = 1120,
        SCREENXPERT_OFFICE_EXCEL = 1130,
        SCREENXPERT_HANDWRITTING = 1140,
        SCREENXPERT_NUMKEY       = 1150,
        SCREENXPERT_BRIVERIA_BRIDGE        = 1160,
        SCREENXPERT_BRIVERIA_FEATURE_SERVICE= 1170,
        SCREENXPERT_BRIVERIA_INITIAL_SERVICE=1180,
    }
}

namespace BusinessIntelligence.Collection
{
    /// <summary>
    /// Only 3 and 5 are named and no member is 0, so a field of this type left at its default holds
    /// the unnamed value 0.
    /// </summary>
    public enum DEFAULT_APPID
    {

        MyBRIVERIA = 3,
        General = 5
    }
}
