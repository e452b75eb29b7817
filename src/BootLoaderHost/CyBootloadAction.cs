/*
 * Defines the three bootloader actions: program, erase and verify.
 */
namespace NorleNo.Common.Tools.BootLoaderHost {
    
    public enum CyBootloadAction {
        PROGRAM,
        ERASE,
        VERIFY,
    }
}
