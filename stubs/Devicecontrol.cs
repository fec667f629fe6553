// Stand-in for the controller's device control types (Ixvera.IFace.Devicecontrol): only the
// special media identifier that media catalog clients receive. The plug-in reads no value of it.
namespace Ixvera.IFace.Devicecontrol
{
    public enum SpecialMediaId { }
}
