// Namespaces that the player's files import and that hold nothing the player uses here.
namespace Analytics.Client.WinForms { }
namespace Mivolor.Server { }
namespace Mivolor.VMS.Common { }
namespace Mivolor.VMS.Client.Forms { }
namespace Mivolor.VMS.Controls { }
namespace Mivolor.VMS.Core.Client { }
namespace Mivolor.VMS.JalraVik.VideoExport.Controls { }
namespace Mivolor.VMS.Media { }
namespace Mivolor.VMS.ServerDataTable.Client { }
namespace Mivolor.VMS.ServerObjectDataTable { }
namespace Mivolor.VMS.View { }
