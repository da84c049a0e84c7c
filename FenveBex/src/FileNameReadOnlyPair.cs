/*
 * Records one watched file: its lowercased path and its last seen read-only flag.
 */
namespace FenveBex
{
    class FileNameReadOnlyPair
    {
        public string fileNameAndPath;
        public bool ReadOnlyAttrib;
    };
}
