// Stand-in for BinarySerializerFw.exe, the maker's .NET Framework tool that ClassDataTableFwSerializer
// and DataTableFwSerializer start: it reads a DataTable back from the XML of argument 1, serializes
// it with BinaryFormatter and prints the Base64 of the bytes, in the text encoding named by argument 2
// when given. A bad argument writes the reason to standard error and exits with 1.
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Serialization;

try
{
    if (args.Length == 0)
    {
        throw new ArgumentException("No table XML given.");
    }
    if (args.Length > 1)
    {
        Console.OutputEncoding = Encoding.GetEncoding(args[1]);
    }

    var table = new XmlSerializer(typeof(DataTable)).Deserialize(new StringReader(args[0])) as DataTable
        ?? throw new ArgumentException("The XML holds no table.");
    using var stream = new MemoryStream();
#pragma warning disable SYSLIB0011
    new BinaryFormatter().Serialize(stream, table);
#pragma warning restore SYSLIB0011
    Console.WriteLine(Convert.ToBase64String(stream.ToArray()));
    return 0;
}
catch (Exception e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
