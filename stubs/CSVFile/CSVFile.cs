// Stand-in for the csharp-csv-reader library (namespace CSVFile): src/ only names the namespace in usings, so it is empty.
namespace CSVFile
{
}
