/*
 * Outcomes of checking a backup file and its data, numbered zero to five.
 */
namespace DBRestore
{
    public enum DataStates
    {
        FileNotFound = 0,
        FileCorrupt = 1,
        FileInvalid = 2,
        DataMismatch = 3,
        DBReadError = 4,
        DataValid = 5
    }
}
