/*
 * One label and value pair, read as a row of the SPCS_Lön_DBInfo table.
 */
namespace Lon;

public class SPCS_Lön_DBInfo
{
    public string Label { get; set; }
    public string Value { get; set; }
}
