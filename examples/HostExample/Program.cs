/*
 * Builds a console client over the database drivers. It connects once, then sends each line of
 * standard input as one statement and prints either a result table or an affected-row count. The
 * exit code is 2 for too few arguments. It is 1 when the driver can't be loaded, the connect fails
 * or any statement fails, and 0 otherwise.
 */
using Pribemex.DB.Base;
using Pribemex.DB.Proxy;

// The host's part only: create the driver by type number, fill its DBParm, connect, then run each
// line of standard input as one SQL statement and print what comes back.
if (args.Length < 5)
{
    Console.Error.WriteLine("usage: HostExample <type 1-5> <server> <database> <user> <password> [Key=Value ...]");
    return 2;
}

var driver = CDBDriverProvider.CreateDriver(int.Parse(args[0]));
if (driver == null)
{
    Console.Error.WriteLine($"the driver for type {args[0]} could not be loaded");
    return 1;
}
driver.GetDBParam(out var dbParam);
// Arguments after the fifth are split at their first '=': "Timeout=30" sets Timeout to 30, and
// "a=b=c" sets a to "b=c". An entry with no '=' or starting with '=' is skipped.
foreach (var entry in args.Skip(5))
{
    var at = entry.IndexOf('=');
    if (at > 0)
    {
        dbParam.SetValue(entry[..at], entry[(at + 1)..]);
    }
}
if (driver.Connect(args[1], args[2], args[3], args[4], dbParam, out var message, out var code) != DBDriverConstants.SUCCESS)
{
    Console.WriteLine($"connect failed, code {code}: {message}");
    return 1;
}

var failures = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    // Trailing semicolons go after trimming, so "select 1;;" runs as "select 1" and a line of only
    // ";" is skipped as empty.
    var sql = line.Trim().TrimEnd(';');
    if (sql.Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + sql);
    // The lower-cased first word picks between a reader and a row count, so "SELECT" counts. The
    // split is on a single space, so "select\t1" or a leading comment goes to ExecuteNonQuery.
    var word = sql.Split(' ', 2)[0].ToLowerInvariant();
    ISQLResult result;
    if (word is "select" or "with" or "values" or "show" or "execute")
    {
        result = driver.ExecuteQuery(sql, DBDriverCommandBehavior.DEFAULT, null, out var reader);
        if (result.GetDBCode() == DBDriverConstants.SUCCESS)
        {
            PrintRows(reader);
        }
    }
    else
    {
        result = driver.ExecuteNonQuery(sql, null);
        if (result.GetDBCode() == DBDriverConstants.SUCCESS)
        {
            Console.WriteLine($"{result.GetAffectedRow()} row(s) affected");
        }
    }
    // A failed statement is counted but does not stop the loop; any failure makes the exit code 1.
    if (result.GetDBCode() != DBDriverConstants.SUCCESS)
    {
        Console.WriteLine($"error, code {result.GetDBCode()}: {result.GetErrorText()}");
        failures++;
    }
}
driver.DisConnect();
return failures == 0 ? 0 : 1;

static void PrintRows(IDataReader reader)
{
    reader.GetColumnCount(out var count);
    var names = new string[count];
    for (int i = 0; i < count; i++)
    {
        reader.GetName(i, out names[i]);
    }
    Console.WriteLine(string.Join('\t', names));
    var rows = 0;
    // Reading stops on a non-success code as well as when canRead turns false.
    while (reader.Read(out var canRead) == DBDriverConstants.SUCCESS && canRead)
    {
        var cells = new string[count];
        for (int i = 0; i < count; i++)
        {
            reader.IsDBNull(i, out var isNull);
            reader.GetValue(i, out var value);
            // Null cells print as NULL, and others use the invariant culture, so 1.5 prints as
            // "1.5".
            cells[i] = isNull ? "NULL" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        Console.WriteLine(string.Join('\t', cells));
        rows++;
    }
    reader.Close();
    Console.WriteLine($"({rows} row(s))");
}
