// Namespaces that files of several parts import (using) without taking a type from them; declaring
// them here lets those using directives resolve.

namespace PRIRONOR.Lars3.Utility
{
}

namespace PRIRONOR.Lars3.Configuration
{
}

namespace PRIRONOR.Lars3.Base
{
}
