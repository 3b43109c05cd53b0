using Pribemex.DB.Base;

namespace Pribemex.DB.Tests;

/// <summary>Arguments handed to a driver and rows read back through its IDataReader, as the host does.</summary>
internal static class DriverValues
{
    /// <summary>A server setting from the environment, or its loopback default.</summary>
    public static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : fallback;

    public static DBArgumentList Arguments(params (string Name, object Value)[] values)
    {
        var list = new DBArgumentList();
        foreach (var (name, value) in values)
        {
            var dbValue = new DBValue();
            dbValue.InitName(name);
            dbValue.SetValue(value);
            list.AddArgument(dbValue);
        }
        return list;
    }

    public static List<object[]> ReadAll(IDataReader reader)
    {
        var rows = new List<object[]>();
        reader.GetColumnCount(out var count);
        while (reader.Read(out var canRead) == DBDriverConstants.SUCCESS && canRead)
        {
            var row = new object[count];
            for (var i = 0; i < count; i++)
            {
                reader.GetValue(i, out row[i]);
            }
            rows.Add(row);
        }
        reader.Close();
        return rows;
    }
}
