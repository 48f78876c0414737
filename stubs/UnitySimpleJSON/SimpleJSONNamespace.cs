// Stand-in for the SimpleJSON library (namespace SimpleJSON): src/ only names the namespace in a using, so it is empty.
namespace SimpleJSON
{
}
