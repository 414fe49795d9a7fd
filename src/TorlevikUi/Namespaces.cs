// Namespaces of the library that the program imports but whose types it does not use.
namespace TorlevikUi.UserControls.Buttons { }
namespace TorlevikUi.UserControls.Divers { }
namespace TorlevikUi.UserControls.PropUserControls { }
namespace TorlevikUi.UserControls.GridsGroupsUserControls { }
namespace TorlevikUi.Functions { }
namespace TorlevikUi.Ext { }
namespace TorlevikUi.Adresses { }
