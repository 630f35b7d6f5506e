/// <summary>
/// A static entry point to the debug service. Instance looks the service up in SRServiceManager on
/// every access. Init creates a standard console service if none is registered, then requests the
/// debug service.
/// </summary>
public static class SRDebug
{
	public static SRDebugger.Services.IDebugService Instance
	{
		get { return SRF.Service.SRServiceManager.GetService<SRDebugger.Services.IDebugService>(); }
	}
	
	public const string Version = "1.7.1";

    /// <summary>
    /// Initialize the SRDebugger console
    /// </summary>
    public static void Init()
    {
        if (!SRF.Service.SRServiceManager.HasService<SRDebugger.Services.IConsoleService>())
        {
            new SRDebugger.Services.Implementation.StandardConsoleService();
        }

        SRF.Service.SRServiceManager.GetService<SRDebugger.Services.IDebugService>();
    }
}
