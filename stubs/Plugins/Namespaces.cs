// Stands in for namespaces the game only imports (LNUI, Slb.AprDrv, Asyncoroutine); they hold
// nothing.
namespace LNUI { }
namespace Slb.AprDrv { }
namespace Asyncoroutine { }
