// 参照だけされる名前空間（中身なし）
namespace LNUI
{
}

namespace Slb.AprDrv
{
}

namespace Asyncoroutine
{
}
