// Stand-in for the AlexPilotti.FTPS client library (served by no registry): one entry of a directory listing.
namespace AlexPilotti.FTPS.Common
{
    public class DirectoryListItem
    {
        public string Name { get; set; }
    }
}
