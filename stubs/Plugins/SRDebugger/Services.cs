// Replacement of SRDebugger's service interfaces and its standard console service (only the names the game uses).
using SRF.Service;

namespace SRDebugger.Services
{
    /// <summary>SRDebugger's main service; the game only passes it around (no member is called).</summary>
    public interface IDebugService { }

    /// <summary>SRDebugger's console (log capture) service; no member is called.</summary>
    public interface IConsoleService { }
}

namespace SRDebugger.Services.Implementation
{
    /// <summary>Registers itself as the console service when made; it captures nothing.</summary>
    public class StandardConsoleService : IConsoleService
    {
        public StandardConsoleService()
        {
            SRServiceManager.RegisterService<IConsoleService>(this);
        }
    }
}
