/// <summary>
/// Holds the module name as a string constant.
/// </summary>
internal struct Defines
{
    public const string ModuleName = "DMMS";
}
