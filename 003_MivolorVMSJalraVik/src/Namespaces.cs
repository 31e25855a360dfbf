// Namespaces that the player's files import and that hold nothing the player uses here.
namespace Mivolor.Server { }
namespace Mivolor.VMS.Common { }
namespace Mivolor.VMS.Client { }
namespace Mivolor.VMS.View { }
