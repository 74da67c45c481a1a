using System.Collections.Generic;

namespace QuaraNo.Cms
{
    /// <summary>
    /// A client script a view requires through Html.RequiresScript. This is the single table of
    /// names and files: several names share one file (the container adds a file once), and the
    /// order of the table is the order the files load in (jquery first).
    /// Files under ~/lib/ come from npm packages, the others are the portal's own scripts.
    /// </summary>
    public sealed class eClientScript
    {
        private static readonly List<eClientScript> all = new();

        private const string Lib = "~/lib/";
        private const string AppJs = "~/Asset/script/app.js";
        private const string FormsJs = "~/Asset/script/forms.js";
        private const string AutoloadJs = "~/Asset/script/autoload.js";
        private const string TabsJs = "~/Asset/script/formtabs.js";
        private const string ListsJs = "~/Asset/script/itemlist.js";
        private const string WidgetsJs = "~/Asset/script/widgets.js";
        private const string PortalJs = "~/Asset/script/portal.js";

        public string Name { get; }

        /// <summary>
        /// App-relative path of the file; null when the name needs no file.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Position in the table, used as load order.
        /// </summary>
        public int Order { get; }

        private eClientScript(string name, string path)
        {
            Name = name;
            Path = path;
            Order = all.Count;
            all.Add(this);
        }

        public static IReadOnlyList<eClientScript> All => all;

        public override string ToString() => Name;

        // npm packages
        public static readonly eClientScript Jquery = new(nameof(Jquery), Lib + "jquery/dist/jquery.min.js");
        // The portal's scripts run on jquery 3.7 without the migrate plugin.
        public static readonly eClientScript JqueryMigration = new(nameof(JqueryMigration), Lib + "jquery/dist/jquery.min.js");
        public static readonly eClientScript SweetAlert = new(nameof(SweetAlert), Lib + "sweetalert2/dist/sweetalert2.all.min.js");
        public static readonly eClientScript SweetAlert2 = new(nameof(SweetAlert2), Lib + "sweetalert2/dist/sweetalert2.all.min.js");
        public static readonly eClientScript QrCode = new(nameof(QrCode), Lib + "qrcodejs/qrcode.min.js");
        // Requested by AuthorizationsDetails, which uses no editor: nothing is loaded.
        public static readonly eClientScript TinyMCE = new(nameof(TinyMCE), null);

        // app: ajax, toast, alertBox, messages, template engine, data helpers, stream messages
        public static readonly eClientScript Application = new(nameof(Application), AppJs);
        public static readonly eClientScript Extensions = new(nameof(Extensions), AppJs);
        public static readonly eClientScript Datasource = new(nameof(Datasource), AppJs);
        public static readonly eClientScript Datasource_Common = new(nameof(Datasource_Common), AppJs);
        public static readonly eClientScript Signals = new(nameof(Signals), AppJs);
        public static readonly eClientScript Filewatcher = new(nameof(Filewatcher), AppJs);
        public static readonly eClientScript Crypto = new(nameof(Crypto), AppJs);
        public static readonly eClientScript JqueryModalBox = new(nameof(JqueryModalBox), AppJs);
        public static readonly eClientScript JqueryEditor = new(nameof(JqueryEditor), AppJs);
        public static readonly eClientScript NotificatorJs = new(nameof(NotificatorJs), AppJs);

        // forms: formHandler, validation, dynamic forms, overlays
        public static readonly eClientScript Forms = new(nameof(Forms), FormsJs);
        public static readonly eClientScript cmsForms = new(nameof(cmsForms), FormsJs);
        public static readonly eClientScript cmsForms_Text = new(nameof(cmsForms_Text), FormsJs);
        public static readonly eClientScript cmsForms_Visibility = new(nameof(cmsForms_Visibility), FormsJs);
        public static readonly eClientScript JqueryForms = new(nameof(JqueryForms), FormsJs);
        public static readonly eClientScript FormHandler = new(nameof(FormHandler), FormsJs);
        public static readonly eClientScript FormHandling = new(nameof(FormHandling), FormsJs);
        public static readonly eClientScript wlmFormHandler = new(nameof(wlmFormHandler), FormsJs);
        public static readonly eClientScript DynamicForm = new(nameof(DynamicForm), FormsJs);
        public static readonly eClientScript DynamicForms = new(nameof(DynamicForms), FormsJs);
        public static readonly eClientScript DynamicObjects = new(nameof(DynamicObjects), FormsJs);
        public static readonly eClientScript Validation = new(nameof(Validation), FormsJs);
        public static readonly eClientScript Validate = new(nameof(Validate), FormsJs);
        public static readonly eClientScript ValidationHandling = new(nameof(ValidationHandling), FormsJs);
        public static readonly eClientScript JqueryValidation = new(nameof(JqueryValidation), FormsJs);
        public static readonly eClientScript JqueryValidationUnobtrusive = new(nameof(JqueryValidationUnobtrusive), FormsJs);
        public static readonly eClientScript OverlayHandler = new(nameof(OverlayHandler), FormsJs);
        public static readonly eClientScript JqueryUIDialog = new(nameof(JqueryUIDialog), FormsJs);

        // lists loaded page by page, with their filters
        public static readonly eClientScript JqueryAutoLoad = new(nameof(JqueryAutoLoad), AutoloadJs);
        public static readonly eClientScript FORMS_AUTOLOAD_MORE_FILTERING = new(nameof(FORMS_AUTOLOAD_MORE_FILTERING), AutoloadJs);
        public static readonly eClientScript BARS_FORMS_AUTOLOAD_MORE_FILTERING = new(nameof(BARS_FORMS_AUTOLOAD_MORE_FILTERING), AutoloadJs);
        public static readonly eClientScript CMS_LOGGING_LOG = new(nameof(CMS_LOGGING_LOG), AutoloadJs);
        public static readonly eClientScript CmsDomainsScript = new(nameof(CmsDomainsScript), AutoloadJs);

        // tabs
        public static readonly eClientScript FormTabs = new(nameof(FormTabs), TabsJs);
        public static readonly eClientScript TabNavigator = new(nameof(TabNavigator), TabsJs);

        // item lists
        public static readonly eClientScript ItemList = new(nameof(ItemList), ListsJs);
        public static readonly eClientScript ListHandling = new(nameof(ListHandling), ListsJs);

        // widgets: checkbox dropdown, button toggles, popper menu, placeholder completion, upload,
        // scroll handles, date and time fields
        public static readonly eClientScript Select2 = new(nameof(Select2), WidgetsJs);
        public static readonly eClientScript DatePicker = new(nameof(DatePicker), WidgetsJs);
        public static readonly eClientScript TimePicker = new(nameof(TimePicker), WidgetsJs);
        public static readonly eClientScript Popper = new(nameof(Popper), WidgetsJs);
        public static readonly eClientScript ContextMenu = new(nameof(ContextMenu), WidgetsJs);
        public static readonly eClientScript ScrollBar = new(nameof(ScrollBar), WidgetsJs);
        public static readonly eClientScript PlaceHolderAutoComplete = new(nameof(PlaceHolderAutoComplete), WidgetsJs);
        public static readonly eClientScript jqueryFileUpload = new(nameof(jqueryFileUpload), WidgetsJs);
        public static readonly eClientScript wlmUploadElement = new(nameof(wlmUploadElement), WidgetsJs);

        // portal layout: navigation toggle
        public static readonly eClientScript CmsPortalService = new(nameof(CmsPortalService), PortalJs);

        /// <summary>
        /// The portal's own names for scripts that also exist above.
        /// </summary>
        public static class PortalScripts
        {
            public static readonly eClientScript DynamicForm = eClientScript.DynamicForm;
        }
    }
}
