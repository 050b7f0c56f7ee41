/*
 * Clipboard format names; the id-list name is the one drops are read and advertised under.
 */
namespace ALPEdiusShareServer
{
    static class ClipboardFormats
    {
        public const string K2ChannelId = "K2ChannelId";
        public const string MediaObjectIdList = "IMediaObjectIdList";

        public const string MediaObjectList = "IMediaObjectList";
    }
}
