// The namespace that the web code imports for configuration; it holds no types of its own here.
namespace Mivolor.VMS.Configuration
{
}
