/*
 * Keeps tokens in fixed-size slots and reads single argument strings for a small command syntax.
 * Tokens are records with a name, tag, type and stack counters; subtypes add an event callback,
 * raw bytes, arbitrary content, a typed value or a string script. Busket stores them in an
 * ArrayEditor and runs each search, insert, removal and trigger through ArrayEditor.Loop, which
 * hands each slot to a callback and stops at the first non-empty string returned. CommandStream
 * labels argument strings, looking up names in its own five-slot Busket and parsing typed literals
 * such as int(5).
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class DataSys
{
  #region Methods

  /// <summary>
  /// Converts STR to the boxed type named by Type, parsing with the current culture. Any exception,
  /// such as bad format, overflow or a null STR for a number, becomes a returned message string
  /// instead of being thrown, so callers must check the result's type; an unknown Type gives null.
  /// Example: ("12", "int") gives 12, ("x", "int") gives the message.
  /// </summary>
  public static object StringToType(string STR, string Type)
  {
    try
    {
      switch (Type)
      {
        case "int": return int.Parse(STR);
        case "float": return float.Parse(STR);
        case "double": return double.Parse(STR);
        // Only the six listed spellings are true; any other text, including null or "yes", gives
        // false rather than an error.
        case "bool":
          if (STR == "true" || STR == "True" || STR == "TRUE" || STR == "t" || STR == "T" || STR == "1")
          { return true; }
          else
          { return false; }
        case "string": return STR;
        default: return null;
      }
    }
    catch
    {
      return "Can't cast \"" + STR + "\" to \"" + Type + "\"";
    }
  }

  #endregion
  #region Class&Struct

  /// <summary>
  /// Base record for everything stored in a Busket. As a record, == compares runtime type and every
  /// field value rather than identity, and Busket's Remove, Find and TokenUpdate overloads that
  /// take a Token match this way.
  /// </summary>
  [Serializable]
  public record Token
  {
    public enum TokenType
    {
      None,
      Action,
      Item,
      Event,
      All
    }

    public string name;
    public string tag;
    public TokenType type;
    public bool Stackable;
    public int Stack;
    public int StackLimit;

    /// <summary>
    /// Does nothing here; TokenTrigger calls it on every matching slot, so only overriding records
    /// act.
    /// </summary>
    public virtual void Trigger(Func<string, object> Caller) { }
  }

  [Serializable]
  public record EventToken : Token
  {
    /// <summary>
    /// Invoked by Trigger with the caller's lookup function and the current Stack value, which
    /// repeated Busket.Add calls may have raised.
    /// </summary>
    public Action<Func<string, object>, int> EventScript;

    public EventToken(Action<Func<string, object>, int> _EVENT,  // EventScript
      string _name,
      TokenType _type = TokenType.Event,
      bool stackable = false,
      int stack = 0,
      int stackLimit = 0,
      string _tag = "NON")  // Other things
    {
      EventScript = _EVENT;
      name = _name;
      tag = _tag;
      type = _type;
      Stackable = stackable;
      Stack = stack;
      StackLimit = stackLimit;
    }

    public override void Trigger(Func<string, object> Caller)
    {
      base.Trigger(Caller);
      EventScript(Caller, Stack);
    }
  }

  [Serializable]
  public record DataToken : Token
  {
    public byte[] Data;

    /// <summary>
    /// Sets only Data and name; the other Token fields keep their defaults: type None, tag null,
    /// not stackable.
    /// </summary>
    public DataToken(byte[] data, string _name)
    {
      Data = data;
      name = _name;
    }
  }

  [Serializable]
  public record ItemToken : Token
  {
    public object content;

    public ItemToken(object _content, string _name,
      bool _Stackable = false, int _Stack = 0, int _StackLimit = 0,
      TokenType _type = TokenType.Item, string _tag = "NON")
    {
      content = _content;
      name = _name;
      Stackable = _Stackable;
      Stack = _Stack;
      StackLimit = _StackLimit;
      type = _type;
      tag = _tag;
    }
  }

  [Serializable]
  public record VarToken : Token
  {
    public string Type;
    public object Value;

    /// <summary>
    /// Type holds the type-name string that ReadArgue returns as the kind when this token's name is
    /// read; the default TokenType is Item.
    /// </summary>
    public VarToken(string _Type, object _Value, string _name, 
      bool _Stackable = false, int _Stack = 0, int _StackLimit = 0,
      TokenType _type = TokenType.Item, string _tag = "NON")
    {
      Type = _Type;
      Value = _Value;
      name = _name;
      Stackable = _Stackable;
      Stack = _Stack;
      StackLimit = _StackLimit;
      type = _type;
      tag = _tag;
    }

  }

  [Serializable]
  public record ActionToken : Token
  {
    public string[] ActionScript;

    /// <summary>
    /// The script array is stored by reference, so later changes to it show here; the default
    /// TokenType is Item.
    /// </summary>
    public ActionToken(string[] action, string _name,
      bool _Stackable = false, int _Stack = 0, int _StackLimit = 0,
      TokenType _type = TokenType.Item, string _tag = "NON")
    {
      ActionScript = action;
      name = _name;
      Stackable = _Stackable;
      Stack = _Stack;
      StackLimit = _StackLimit;
      type = _type;
      tag = _tag;
    }
  }
  #endregion
  #region Content Control Device

  /// <summary>
  /// Fixed-capacity set of token slots where null means empty. Count tracks the number of occupied
  /// slots and Add and the Remove overloads check it first, so it must match the array; the
  /// TokenUpdate overloads write slots without changing it.
  /// </summary>
  [Serializable]
  public class Busket
  {
    public int ID;
    public ArrayEditor<Token> Content;  // Content
    int Count;
    public int SizeLimit; // Capacity

    #region Constructors
    public Busket(int Size)
    {
      Content = new ArrayEditor<Token>().SetUp(new Token[Size]);
      SizeLimit = Size;
      Count = 0;
    }
    /// <summary>
    /// Wraps the given array itself rather than a copy. Count comes from its non-null entries, e.g.
    /// [A, null, B] gives SizeLimit 3 and Count 2.
    /// </summary>
    public Busket(Token[] array)
    {
      Content = new ArrayEditor<Token>().SetUp(array);
      SizeLimit = Content._Array.Length;
      Count = Array.FindAll(array, item => item != null).Length;
    }
    #endregion

    #region Search Token
    /// <summary>
    /// Returns null for an empty slot; an index outside 0 to SizeLimit-1 throws.
    /// </summary>
    public Token Get(int Index) { return Content._Array[Index]; }

    /// <summary>
    /// Returns the occupied slot with the lowest index, or null when all slots are empty; returning
    /// "Found" makes Loop stop there.
    /// </summary>
    public Token GetFirstOne()
    {
      Token Output = null;
      Content.Loop((item) => {
        if (item.Value != null)
        {
          Output = item.Value;
          return "Found";
        }
        return "";
      });
      return Output;
    }

    public Token GetFirstOne(Token.TokenType type)
    {
      Token Output = null;
      Content.Loop((item) => {
        if (item.Value == null) return "";
        if (item.Value.type == type)
        {
          Output = item.Value;
          return "Found";
        }
        return "";
      });
      return Output;
    }
    #endregion

    #region Token Create & Destroy
    /// <summary>
    /// Returns false as soon as Count reaches SizeLimit, before any name check. The scan notes the
    /// first empty slot and continues; the first occupied slot with the same name ends the scan and
    /// returns true without storing the new token. Example: with [A(Stack 2, limit 3), null],
    /// adding another A gives Stack 3, a further A keeps it at 3, and adding B fills slot 1, making
    /// Count 2.
    /// </summary>
    public bool Add(Token token)
    {
      if (Count >= SizeLimit)
      { return false; }
      int EmptyPlace = -1;
      if (Content.Loop((Item) =>
      {
        if (Item.Value == null && EmptyPlace == -1)
        {
          EmptyPlace = Item.Index;
        }
        else
        {
          if (Item.Value == null)
          { return ""; }
          else if (Item.Value.name == token.name)
          {
            // A matching non-stackable token also counts as found, so Add never stores a second
            // token under a name already present.
            if (Item.Value.Stackable)
            {
              Item.Value.Stack += 1;
              if (Item.Value.Stack > Item.Value.StackLimit)
              {
                Item.Value.Stack = Item.Value.StackLimit;
              }
            }
            return "Found";
          }
        }
        return "";
      }) == "")
      {
        // No name matched: the token goes into the noted empty slot, or false is returned if none
        // was seen.
        if (EmptyPlace != -1)
        {
          Content._Array[EmptyPlace] = token;
          Count++;
          return true;
        }
        return false;
      }
      return true;
    }
    /// <summary>
    /// Clears the first slot whose token is record-equal to the argument, not necessarily the same
    /// object, and decrements Count; returns false when empty or when nothing matches.
    /// </summary>
    public bool Remove(Token token)
    {
      return (Count == 0) ? false : Content.Loop((Item) =>
      {
        if (Item.Value != null && Item.Value == token)
        {
          Item.Value = null;
          Count--;
          return "Found";
        }
        return "";
      }) != "";
    }
    /// <summary>
    /// Clears the slot at index only if it is occupied; an out-of-range index finds nothing and
    /// returns false.
    /// </summary>
    public bool Remove(int index)
    {
      return (Count == 0) ? false : Content.Loop((Item) =>
      {
        if (Item.Index == index && Item.Value != null)
        {
          Item.Value = null;
          Count--;
          return "Found";
        }
        return "";
      }) != "";
    }
    /// <summary>
    /// Only the first slot with that name is cleared.
    /// </summary>
    public bool Remove(string name)
    {
      return (Count == 0) ? false : Content.Loop((Item) =>
      {
        if (Item.Value == null) return "";
        if (Item.Value.name == name)
        {
          Item.Value = null;
          Count--;
          return "Found";
        }
        return "";
      }) != "";
    }
    #endregion

    #region Find&Update Token
    /// <summary>
    /// May return a different instance than the argument, since record == matches on values; null
    /// when nothing matches.
    /// </summary>
    public Token Find(Token token)
    {
      Token Output = null;
      Content.Loop((Item) =>
      {
        if (Item.Value == token)
        {
          Output = Item.Value;
          return "Found";
        }
        return "";
      });
      return Output;
    }
    /// <summary>
    /// ReadArgueType, ReadArguePhase and ReadArgue use this name lookup to recognise stored names.
    /// </summary>
    public Token Find(string name)
    {
      Token Output = null;
      Content.Loop((Item) =>
      {
        if (Item.Value == null) return "";
        if (Item.Value.name == name)
        {
          Output = Item.Value;
          return "Found";
        }
        return "";
      });
      return Output;
    }

    /// <summary>
    /// Replaces the first slot record-equal to target with input; Count is not changed here.
    /// </summary>
    public void TokenUpdate(Token target, Token input)
    {
      Content.Loop((Item) =>
      {
        if (Item.Value == target)
        {
          Item.Value = input;
          return "Found";
        }
        return "";
      });
    }
    /// <summary>
    /// Matches by name instead; only the first match is replaced.
    /// </summary>
    public void TokenUpdate(string target, Token input)
    {
      Content.Loop((Item) =>
      {
        if (Item.Value == null) return "";
        if (Item.Value.name == target)
        {
          Item.Value = input;
          return "Found";
        }
        return "";
      });
    }
    #endregion
    #region Trigger
    /// <summary>
    /// Calls Trigger on every occupied slot whose type equals type (or type is All) and whose tag
    /// equals Tag (or Tag is "All"). The callback always returns "", so every slot is visited.
    /// Example: (Event, "All", f) fires every event token whatever its tag.
    /// </summary>
    public void TokenTrigger(Token.TokenType type, string Tag, Func<string, object> Caller )
    {
      Content.Loop((Item) => {
        if (Item.Value == null) return "";
        if(Item.Value.type == type || type == Token.TokenType.All)
        {
          if (Item.Value.tag == Tag || Tag == "All")
          {
            Item.Value.Trigger(Caller);
          }
        }
        return "";
      });
    }
    #endregion
  }


  #region Array Editor
  /// <summary>
  /// Cursor over an array: Value reads and writes the element at Index. Copies of the struct share
  /// _Array but each keeps its own Index, so a callback that sets Value on its copy writes into the
  /// shared array.
  /// </summary>
  [Serializable]
  public struct ArrayEditor<T>
  {
    public T[] _Array;
    [HideInInspector] public int Index;

    #region Methods
    public T Value
    {
      get { return _Array[Index]; }
      set { _Array[Index] = value; }
    }
    /// <summary>
    /// Stores the array and resets Index, then returns a copy, which allows chaining from new
    /// ArrayEditor&lt;T&gt;().
    /// </summary>
    public ArrayEditor<T> SetUp(T[] a)
    {
      _Array = a;
      Index = 0;
      return this;
    }

    /// <summary>
    /// Runs Statement for every element without stopping early and returns only the last result; an
    /// empty array returns "".
    /// </summary>
    public static string LoopThis<t>(t[] array, Func<ArrayEditor<t>, string> Statement)
    {
      string Output = "";
      ArrayEditor<t> It = new ArrayEditor<t>().SetUp(array);
      for (int i = 0; i < array.Length; i++)
      {
        It.Index = i;
        Output = Statement(It);
      }
      return Output;
    }

    /// <summary>
    /// Visits elements in index order, giving Statement a copy positioned at i. The first non-empty
    /// result stops the loop and is returned, so "" means no callback signalled. This instance's
    /// Index stays at the last element visited.
    /// </summary>
    public string Loop(Func<ArrayEditor<T>, string> Statement)
    {
      string Output = "";
      for (int i = 0; i < _Array.Length; i++)
      {
        Index = i;
        Output = Statement(this);
        if (Output != "") { return Output; }
      }
      return Output;
    }

    /// <summary>
    /// Runs Statement on the first element equal to null and returns its result, or "" when no
    /// element is null; for a non-nullable value type T no element equals null.
    /// </summary>
    public string FirstEmpty(Func<ArrayEditor<T>, string> Statement)
    {
      string Output = "";
      Loop((a) =>
      {
        if (a.Value == null)
        {
          Output = Statement(a);
          return "Found";
        }
        return "";
      });
      return Output;
    }
    #endregion
  }
  #endregion
  #endregion

  #region Process command Class
  // class To do command to Process and Run
  public class CommandStream
  {
    /// <summary>
    /// Five-slot store; the names of its tokens are what the readers below treat as known names.
    /// </summary>
    Busket TempData;

    #region Constructor
    public CommandStream()
    {
      TempData = new Busket(5);
    }
    #endregion

    #region Methods
    #region Sub Methods

    /// <summary>
    /// Appends a (name, obj) pair by reallocating temp one element longer, so each call copies the
    /// whole array; temp must not be null, because its Length is read first.
    /// </summary>
    void TempAdd(ref (string, object)[] temp, string name, object obj)
    {
      Array.Resize(ref temp, temp.Length + 1);
      temp[temp.Length - 1].Item1 = name;
      temp[temp.Length - 1].Item2 = obj;
    }
    #region Phase identification Methods
    /// <summary>
    /// Keywords are checked before stored names, so a token named like a keyword is never reported
    /// as IsName. Other strings fall to the type(value) pattern. Example: "float(2.5)" gives
    /// IsFloatValue; "abc", if not stored, gives Unknown.
    /// </summary>
    string ReadArgueType(string argue)
    {
      switch (argue)
      {
        case ("access"): return "IsAccessRequest";
        case ("int"): return "IsDeclare_int";
        case ("float"): return "IsDeclare_float";
        case ("double"): return "IsDeclare_double";
        case ("bool"): return "IsDeclare_bool";
        case ("string"): return "IsDeclare_string";
        case ("{"): return "SubFlowStart";
        case ("}"): return "SubFlowEnd";
        default:
          if (TempData.Find(argue) != null) { return "IsName"; }
          else
          {
            // The pattern is not anchored and requires at least one character inside the
            // parentheses, so "int()" is Unknown while "x int(3)" still matches with prefix int.
            Match match = Regex.Match(argue, @"([a-zA-Z]+)\(([^)]+)\)");
            if (match.Success)
            {
              switch (match.Groups[1].Value)
              {
                case "int": return "IsIntValue";
                case "float": return "IsFloatValue";
                case "double": return "IsDoubleValue";
                case "bool": return "IsBoolValue";
                case "string": return "IsStringValue";
                default: return "Unknown";
              }
            }
            return "Unknown";
          }
      }
    }

    /// <summary>
    /// Labels strings by their role in a statement. The ordering and arithmetic operators that
    /// ReadArgue handles are absent here and give Unknown unless stored as names.
    /// </summary>
    string ReadArguePhase(string argue)
    {
      switch (argue)
      {
        case ("access"): return "AllSpecial";
        case ("int"): return "NoseSpecial";
        case ("float"): return "NoseSpecial";
        case ("double"): return "NoseSpecial";
        case ("bool"): return "NoseSpecial";
        case ("string"): return "NoseSpecial";
        case ("{"): return "TailSpecial";
        case ("}"): return "TailSpecial";
        case ("="): return "ModifyOperator";
        case ("+="): return "ModifyOperator";
        case ("-="): return "ModifyOperator";
        case ("*="): return "ModifyOperator";
        case ("/="): return "ModifyOperator";
        case ("=="): return "CompareOperator";
        case ("!="): return "CompareOperator";
        default:
          if (TempData.Find(argue) != null) { return "Data"; }
          else
          {
            Match match = Regex.Match(argue, @"([a-zA-Z]+)\(([^)]+)\)");
            if (match.Success)
            {
              switch (match.Groups[1].Value)
              {
                case "int": return "TailValue";
                case "float": return "TailValue";
                case "double": return "TailValue";
                case "bool": return "TailValue";
                case "string": return "TailValue";
                default: return "Unknown";
              }
            }
            return "Unknown";
          }
      }
    }
    #endregion
    #region read Methods

    (string, string, object) ReadArgue(string argue)
    {
      // Returns (category, kind, payload): keywords and operators map to fixed triples, a stored
      // name gives ("Variable", its Type, the token), and a typed literal gives ("Value", type,
      // parsed value). Anything else gives (null, null, null).
      switch (argue)
      {
        case ("access"): return ("NoseSpecial", "access", null);
        case ("invoke"): return ("NoseSpecial", "invoke", null);
        case ("int"): return ("NoseSpecial", "Declare", "int");
        case ("float"): return ("NoseSpecial", "Declare", "float");
        case ("double"): return ("NoseSpecial", "Declare", "double");
        case ("bool"): return ("NoseSpecial", "Declare", "bool");
        case ("string"): return ("NoseSpecial", "Declare", "string");
        case ("{"): return ("TailSpecial", "SubFlow", "start");
        case ("}"): return ("TailSpecial", "SubFlow", "end");
        case ("="): return ("ModifyOperator", "Operator", "direct");
        case ("+="): return ("ModifyOperator", "Operator", "increase");
        case ("-="): return ("ModifyOperator", "Operator", "decrease");
        case ("*="): return ("ModifyOperator", "Operator", "multiplyby");
        case ("/="): return ("ModifyOperator", "Operator", "divideby");
        case ("=="): return ("CompareOperator", "Operator", "equal");
        case ("!="): return ("CompareOperator", "Operator", "unequal");
        case ("<="): return ("CompareOperator", "Operator", "nomorethan");
        case (">="): return ("CompareOperator", "Operator", "nolessthan");
        case ("<"): return ("CompareOperator", "Operator", "lessthan");
        case (">"): return ("CompareOperator", "Operator", "morethan");
        case ("+"): return ("MathOperator", "Operator", "plus");
        case ("-"): return ("MathOperator", "Operator", "minus");
        case ("*"): return ("MathOperator", "Operator", "multiply");
        case ("/"): return ("MathOperator", "Operator", "divide");
        default:
          // The as-cast gives null when the stored token is not a VarToken; the check below
          // repeats the same Find.
          VarToken temp = TempData.Find(argue) as VarToken;
          if (TempData.Find(argue) != null) { return ("Variable", temp.Type, temp); }
          else
          {
            // Unlike the readers above, this lazy pattern accepts empty parentheses and stops at
            // the first closing one, so "string()" gives an empty string and "string(a)b)" gives
            // "a".
            Match match = Regex.Match(argue, @"([a-zA-Z]+)\((.*?)\)");
            if (match.Success)
            {
              switch (match.Groups[1].Value)
              {
                case "int": return ("Value", "int", int.Parse(match.Groups[2].Value));
                // Float and double parse with InvariantCulture, so a dot is the decimal separator
                // in any locale; int uses the current culture.
                case "float": return ("Value", "float", float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
                case "double": return ("Value", "double", double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
                case "bool":
                  // Same truthy spellings as StringToType; "bool(yes)" gives false.
                  if (match.Groups[2].Value == "true" || match.Groups[2].Value == "True" || match.Groups[2].Value == "TRUE" || match.Groups[2].Value == "t" || match.Groups[2].Value == "T" || match.Groups[2].Value == "1")
                  { return ("Value", "bool", true); }
                  else
                  { return ("Value", "bool", false); }
                case "string": return ("Value", "string", match.Groups[2].Value);
                default: return (null, null, null);
              }
            }
            return (null, null, null);
          }
      }
    }
    #endregion
    #endregion
    #endregion
  }
  #endregion

}
