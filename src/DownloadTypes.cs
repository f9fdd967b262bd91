/*
 * Kinds of download; segment bodies that carry one store it as a single byte.
 */
namespace MelbeMex.Transport.GenericProtocol.Downloads
{
    public enum DownloadTypes : int
    {
        Shell = 1,
        Nec = 2,
        MapDll = 3,
        ShellConfigurationFile = 4,
        Firmware4000 = 5
    }
}
