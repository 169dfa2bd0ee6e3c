// Example: code trees built the way an aspect builds them, printed as source (ToString) and
// rebuilt as the value that constructs them again (ToValue).
//   mono CirrusExample.exe [<type of the counter>]      (default System.Int32)
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Values;

namespace CirrusExample
{
  internal static class Program
  {
    private static int Main(string[] args)
    {
      IServices services = Host.Services();
      try
      {
        IType console = services.GetType("System.Console");
        IType counterType = services.GetType(args.Length > 0 ? args[0] : "System.Int32");

        // What a logging aspect gives a method "Run": its original body between two calls.
        Statement logged = new BeginStatement(
          new StandaloneStatement(new ProcValue(new TypeValue(console), "WriteLine", new DataValue("Enter Run"))),
          new TryStatement(new PlaceHolderStatement(),
            new StandaloneStatement(new ProcValue(new TypeValue(console), "WriteLine", new DataValue("Leave Run")))));

        // A method an aspect adds: counts to ten under a lock and answers the count, or -1 on a failure.
        var i = new LocalVariable("i", counterType);
        var count = new BeginLocalValue(i);
        Statement counting = new BeginStatement(new[] { i },
          new LockingStatement(new SelfValue(),
            new RepeatStatement(new BinaryValue(count, new DataValue(10), BinaryOperator.GreaterOrEqual),
              new AssignmentStatement(count, new BinaryValue(count, new DataValue(1), BinaryOperator.Add))), null),
          new TryStatement(new ExitStatement(count), null,
            new ExceptStatement(new ExceptStatementItem(new ExitStatement(new DataValue(-1)), null, null, services.GetType("System.Exception")))));

        foreach (Statement tree in new[] { logged, counting })
        {
          Console.WriteLine(tree);
          Console.WriteLine("rebuilt: " + tree.ToValue(new ParamValue(0), services));
          Console.WriteLine();
        }
        return 0;
      }
      catch (CirrusException e)
      {
        Console.Error.WriteLine("error: " + e.Message);
        return 1;
      }
    }
  }

  /// <summary>
  /// The compiler's part (010's CompilerHost in a build) as far as this example asks for it:
  /// IServices.GetType finds a type by its full name among the loaded assemblies, and the type
  /// answers its names. The other members of IServices and IType are the compiler's and are not
  /// served here.
  /// </summary>
  internal sealed class Host : RealProxy, IRemotingTypeInfo
  {
    private readonly Type served;
    private readonly Func<string, object[], object> answer;

    private Host(Type aServed, Func<string, object[], object> anAnswer) : base(aServed)
    {
      served = aServed;
      answer = anAnswer;
    }

    public static IServices Services()
    {
      return (IServices)new Host(typeof(IServices), (name, arguments) =>
      {
        if (name != "GetType" && name != "FindType")
          throw new NotSupportedException("IServices." + name);
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)arguments[0])).FirstOrDefault(t => t != null);
        if (type == null && name == "GetType")
          throw new CirrusException("no type named " + arguments[0]);
        return type == null ? null : TypeOf(type);
      }).GetTransparentProxy();
    }

    private static ITypeReference TypeOf(Type type)
    {
      return (ITypeReference)new Host(typeof(ITypeReference), (name, arguments) =>
      {
        switch (name)
        {
          case "get_Fullname": return type.FullName;
          case "get_Name": return type.Name;
          case "get_Namespace": return type.Namespace;
          case "get_Kind": return TypeKind.TypeReference;
          default: throw new NotSupportedException("IType." + name);
        }
      }).GetTransparentProxy();
    }

    public override IMessage Invoke(IMessage message)
    {
      var call = (IMethodCallMessage)message;
      return new ReturnMessage(answer(call.MethodName, call.InArgs), null, 0, call.LogicalCallContext, call);
    }

    public string TypeName { get { return served.FullName; } set { } }

    public bool CanCastTo(Type type, object o)
    {
      return type.IsAssignableFrom(served);
    }
  }
}
