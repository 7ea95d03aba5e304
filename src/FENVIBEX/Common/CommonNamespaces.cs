// Declares FENVIBEX.Common.UI and FENVIBEX.Common.TableData: files import them, no type src uses lives there, and a declaration is all a using needs.
namespace FENVIBEX.Common.UI
{
}

namespace FENVIBEX.Common.TableData
{
}
