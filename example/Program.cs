// Loads the shipped palette, prints its blocks as GPT functions, and the XML of two items joined
// by a connection.
using DorneVik;
using DorneVik.Models;

var palette = new ClassBlocksPalette(Path.Combine(AppContext.BaseDirectory, "Toolbox"));

foreach (var func in ClassGptFuncPaletteHelper.GetFuncs(palette, (item, derived) => GptFunc.CreateFunFrom(item, derived)))
{
    Console.WriteLine(func.ToText());
}

var read = DesignerItem.Create(palette, "ReadFile");
var end = DesignerItem.Create(palette, "End");
var connection = read.To(end, "Next", "Input");

Console.WriteLine();
Console.WriteLine(read.ToXml());
Console.WriteLine(end.ToXml());
Console.WriteLine(connection.ToXml());
