// Stand-in for Microsoft.Office.Interop.Outlook (served by no registry): only the interfaces, members
// and enums that OutlookSyncer and OutlookSuggester call. Nothing here talks to Outlook.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlFolderDisplayMode { olFolderDisplayNormal = 0 }

    public enum OlItemType { olAppointmentItem = 1 }

    public interface Application
    {
        NameSpace Session { get; }
        Explorers Explorers { get; }
        void Quit();
    }

    public interface NameSpace
    {
        Folders Folders { get; }
    }

    public interface Folders : IEnumerable
    {
    }

    public interface Explorers
    {
        int Count { get; }
    }

    public interface Explorer
    {
        MAPIFolder CurrentFolder { get; }
        void Close();
    }

    public interface MAPIFolder
    {
        Folders Folders { get; }
        OlItemType DefaultItemType { get; }
        Items Items { get; }
        Explorer GetExplorer(object displayMode);
    }

    public interface Items : IEnumerable
    {
        Items Restrict(string filter);
        void Sort(string property, object descending);
    }

    public interface AppointmentItem
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
    }
}
