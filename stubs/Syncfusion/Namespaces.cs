// Stands for the Syncfusion namespaces that the project's files import but take no type from.
// A namespace only exists in another assembly when it holds a type, so each holds one internal
// placeholder that nothing outside this assembly can see.
namespace Syncfusion.Drawing { internal static class NamespacePlaceholder { } }
namespace Syncfusion.HtmlConverter.Properties { internal static class NamespacePlaceholder { } }
namespace Syncfusion.PdfViewer.Base { internal static class NamespacePlaceholder { } }
namespace Syncfusion.PdfViewer.Windows { internal static class NamespacePlaceholder { } }
namespace Syncfusion.SpellChecker { internal static class NamespacePlaceholder { } }
namespace Syncfusion.WinForms.Controls { internal static class NamespacePlaceholder { } }
namespace Syncfusion.WinForms.PdfViewer { internal static class NamespacePlaceholder { } }
namespace Syncfusion.Windows.Forms.BarcodeDecoder { internal static class NamespacePlaceholder { } }
namespace Syncfusion.Windows.Forms.Grid { internal static class NamespacePlaceholder { } }
namespace Syncfusion.Windows.Forms.Grid.Grouping { internal static class NamespacePlaceholder { } }
namespace Syncfusion.Windows.Forms.Tools.XPMenus { internal static class NamespacePlaceholder { } }
