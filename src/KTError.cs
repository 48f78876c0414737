/*
 * Holds an error code and message read from the error_code and error_msg keys of a parsed
 * Hashtable.
 */
using System.Collections;

public class KTError
{
    public double code;
    public string description;

    public KTError(Hashtable param)
    {
        if (param["error_code"] != null)
        {
            code = (double)param["error_code"];
        }

        if ((string)param["error_msg"] != null)
        {
            description = (string)param["error_msg"];
        }
    }
}
