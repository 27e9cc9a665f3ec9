/// <summary>
/// Holds the palette's names as compile-time string constants in three tables: block internal
/// names, property names and connector names. Each table keeps one flat set of values and, under a
/// nested class per group or block, aliases of them, so callers can write
/// ConnectionsConstants.ReadFile.Out.Next instead of a literal. Being const, every value is copied
/// into the code that reads it when that code is compiled, so a changed value reaches another
/// assembly only after it is rebuilt.
/// </summary>
public static class BlocksConstants
{
public static class Groups
{
public const string Basic_Blocks = "Basic_Blocks";
public const string Derived_Blocks = "Derived_Blocks";
public const string Main_Blocks = "Main_Blocks";
public const string Text_Blocks = "Text_Blocks";
}
public static class Basic_Blocks
{
/// <summary>
/// Qualified with BlocksConstants because inside Basic_Blocks a bare Comment would name this very
/// field, making the constant refer to itself.
/// </summary>
public const string Comment = BlocksConstants.Comment;
public const string IfContains = BlocksConstants.IfContains;
public const string ReadFile = BlocksConstants.ReadFile;
public const string SaveFile = BlocksConstants.SaveFile;
public const string ThrowError = BlocksConstants.ThrowError;
}
public static class Derived_Blocks
{
public const string ReadConfig = BlocksConstants.ReadConfig;
}
public static class Main_Blocks
{
public const string End = BlocksConstants.End;
public const string PointConnector = BlocksConstants.PointConnector;
public const string Start = BlocksConstants.Start;
}
public static class Text_Blocks
{
/// <summary>
/// The nested names drop the txt_ prefix, but the values are TextJoin and TextUpper; GeneratorTests
/// reads TextUpper through this Upper field.
/// </summary>
public const string Join = BlocksConstants.txt_Join;
public const string Upper = BlocksConstants.txt_Upper;
}

/// <summary>
/// These flat values are the block internal names passed to DesignerItem.Create and the palette
/// indexer.
/// </summary>
public const string Comment = "Comment";
public const string End = "End";
public const string IfContains = "IfContains";
public const string PointConnector = "PointConnector";
public const string ReadConfig = "ReadConfig";
public const string ReadFile = "ReadFile";
public const string SaveFile = "SaveFile";
public const string Start = "Start";
public const string ThrowError = "ThrowError";
public const string txt_Join = "TextJoin";
public const string txt_Upper = "TextUpper";
}
public static class PropertiesConstants
{
/// <summary>
/// Result and txt_Result hold the same text, as do Text and txt_Text; the text blocks' classes use
/// the txt_ pair.
/// </summary>
public const string Append = "Append";

public const string Encoding = "Encoding";

public const string Message = "Message";

public const string Path = "Path";

public const string Pattern = "Pattern";

public const string Result = "Result";

public const string Text = "Text";

public const string txt_Items = "Items";

public const string txt_Result = "Result";

public const string txt_Separator = "Separator";

public const string txt_Text = "Text";

public static class Comment
{
public const string Text = PropertiesConstants.Text;
}
/// <summary>
/// Blocks without properties still get an empty class, so each block has a class in this table.
/// </summary>
public static class End
{
}
public static class IfContains
{
public const string Pattern = PropertiesConstants.Pattern;
public const string Text = PropertiesConstants.Text;
}
public static class PointConnector
{
}
public static class ReadConfig
{
public const string Path = PropertiesConstants.Path;
}
/// <summary>
/// ReadFile lists Path, Encoding and Result but no Text, which is why HasProperty is expected to be
/// true for Path and false for Text here.
/// </summary>
public static class ReadFile
{
public const string Encoding = PropertiesConstants.Encoding;
public const string Path = PropertiesConstants.Path;
public const string Result = PropertiesConstants.Result;
}
public static class SaveFile
{
public const string Append = PropertiesConstants.Append;
public const string Path = PropertiesConstants.Path;
public const string Text = PropertiesConstants.Text;
}
public static class Start
{
}
public static class txt_Join
{
public const string Items = PropertiesConstants.txt_Items;
public const string Result = PropertiesConstants.txt_Result;
public const string Separator = PropertiesConstants.txt_Separator;
}
public static class txt_Upper
{
public const string Result = PropertiesConstants.txt_Result;
public const string Text = PropertiesConstants.txt_Text;
}
public static class ThrowError
{
public const string Message = PropertiesConstants.Message;
}
}
/// <summary>
/// Connector names: In and Out hold the shared values, and each block's class repeats the ones it
/// has, both flat and split by side.
/// </summary>
public static class ConnectionsConstants
{
public static class In
{
public const string Input = "Input";
public const string InOut = "InOut";
}

public static class Out
{
/// <summary>
/// The blocks without Next, which are End, IfContains and ThrowError, are the ones whose items the
/// diagram tests expect to report CanHasNext false.
/// </summary>
public const string Next = "Next";
public const string Yes = "Yes";
public const string No = "No";
public const string Error = "Error";
}

public static class Comment
{
/// <summary>
/// Fully qualified because inside Comment the name In means the nested Comment.In, so In.Input
/// would loop back through Comment.In.Input into a circular constant.
/// </summary>
public const string Input = ConnectionsConstants.In.Input;
public const string Next = ConnectionsConstants.Out.Next;
public static class In
{
public const string Input = Comment.Input;
}
public static class Out
{
public const string Next = Comment.Next;
}
}

public static class End
{
public const string Input = ConnectionsConstants.In.Input;
public static class In
{
public const string Input = End.Input;
}
}

public static class IfContains
{
public const string Input = ConnectionsConstants.In.Input;
public const string Yes = ConnectionsConstants.Out.Yes;
public const string No = ConnectionsConstants.Out.No;
public static class In
{
public const string Input = IfContains.Input;
}
public static class Out
{
public const string Yes = IfContains.Yes;
public const string No = IfContains.No;
}
}

public static class PointConnector
{
/// <summary>
/// The one InOut connector is listed on both sides; GeneratorTests expects Out to hold exactly this
/// field.
/// </summary>
public const string InOut = ConnectionsConstants.In.InOut;
public static class In
{
public const string InOut = PointConnector.InOut;
}
public static class Out
{
public const string InOut = PointConnector.InOut;
}
}

public static class ReadConfig
{
public const string Input = ConnectionsConstants.In.Input;
public const string Next = ConnectionsConstants.Out.Next;
public const string Error = ConnectionsConstants.Out.Error;
public static class In
{
public const string Input = ReadConfig.Input;
}
public static class Out
{
public const string Next = ReadConfig.Next;
public const string Error = ReadConfig.Error;
}
}

public static class ReadFile
{
public const string Input = ConnectionsConstants.In.Input;
public const string Next = ConnectionsConstants.Out.Next;
public const string Error = ConnectionsConstants.Out.Error;
public static class In
{
public const string Input = ReadFile.Input;
}
public static class Out
{
public const string Next = ReadFile.Next;
public const string Error = ReadFile.Error;
}
}

public static class SaveFile
{
public const string Input = ConnectionsConstants.In.Input;
public const string Next = ConnectionsConstants.Out.Next;
public const string Error = ConnectionsConstants.Out.Error;
public static class In
{
public const string Input = SaveFile.Input;
}
public static class Out
{
public const string Next = SaveFile.Next;
public const string Error = SaveFile.Error;
}
}

public static class Start
{
public const string Next = ConnectionsConstants.Out.Next;
public static class Out
{
public const string Next = Start.Next;
}
}

public static class txt_Join
{
public const string Input = ConnectionsConstants.In.Input;
public const string Next = ConnectionsConstants.Out.Next;
public static class In
{
public const string Input = txt_Join.Input;
}
public static class Out
{
public const string Next = txt_Join.Next;
}
}

public static class txt_Upper
{
public const string Input = ConnectionsConstants.In.Input;
public const string Next = ConnectionsConstants.Out.Next;
public static class In
{
public const string Input = txt_Upper.Input;
}
public static class Out
{
public const string Next = txt_Upper.Next;
}
}

public static class ThrowError
{
public const string Input = ConnectionsConstants.In.Input;
public const string Error = ConnectionsConstants.Out.Error;
public static class In
{
public const string Input = ThrowError.Input;
}
public static class Out
{
public const string Error = ThrowError.Error;
}
}

}
