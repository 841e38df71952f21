// Namespaces that the code names in its using lines and that hold no types of their own.
namespace FirmwareTool.ErrorHandling { }
namespace FirmwareTool.Utilities { }
namespace PRIDEVIO.Praxis.EAgent.Firmware { }
