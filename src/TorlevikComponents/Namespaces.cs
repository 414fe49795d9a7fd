// Namespaces of the TorlevikComponents library that the program imports; nothing of them is used.
namespace TorlevikComponents { }
namespace TorlevikComponents.ColorPicker { }
namespace TorlevikComponents.dsConfigTableAdapters { }
namespace TorlevikComponents.Grid { }
namespace TorlevikComponents.Layout.Grid { }
