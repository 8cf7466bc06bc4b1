namespace PelriRia.ExchangeSearch.Common.RemoteRegistry
{
    /// <summary>
    /// Registry view read through WMI: Default asks for no architecture, v32 and v64 for the
    /// 32-bit or 64-bit provider.
    /// </summary>
    public enum RegistryView
    {
        Default,
        v32,
        v64
    }
}
