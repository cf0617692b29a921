/*
 * Shows the two parts of the program working from start to finish. A Greeter is created by name
 * through a RemoteLoaderFactory that lives in a second AppDomain, and is then called by method
 * name. Then a comma-separated text is split into token spans, and "an" in "banana" is replaced.
 */
using System;
using PrognosisRemoteLoader;

// A component as a host hands one in: created by name in another AppDomain, called by name.
public class Greeter : MarshalByRefObject, IRemoteInterface
{
    private readonly string greeting;

    public Greeter(string greeting)
    {
        this.greeting = greeting;
    }

    public string Greet(string name)
    {
        return greeting + ", " + name;
    }

    public object Invoke(string lcMethod, object[] Parameters)
    {
        // Looks up the public method by its name with reflection and invokes it on this instance,
        // which lets a caller in another domain reach any method through one interface.
        return GetType().GetMethod(lcMethod).Invoke(this, Parameters);
    }
}

internal static class Program
{
    private static unsafe void Main()
    {
        AppDomain domain = AppDomain.CreateDomain("components");
        Type factoryType = typeof(RemoteLoaderFactory);
        // The factory is created inside the new domain, so what comes back here is a proxy to it.
        var factory = (RemoteLoaderFactory)domain.CreateInstanceFromAndUnwrap(factoryType.Assembly.Location, factoryType.FullName);
        string file = typeof(Greeter).Assembly.Location;
        IRemoteInterface greeter = factory.Create(file, "greeter", new object[] { "Hello" });
        Console.WriteLine(greeter.Invoke("Greet", new object[] { "world" }));
        Console.WriteLine(factory.Create(file, "Missing", new object[0]) == null ? "Missing: null" : "Missing: found");

        StringTokenizerW tokenizer;
        Module1.InitStringTokenizer(&tokenizer, ",a,,bc,d", ",");
        // Ints 1 and 2 of the tokenizer are the current token's start and end. The loop ends once
        // the flag byte at offset 12 is no longer 0. With these arguments it prints (0,0) (1,2)
        // (3,3) (4,6) (7,8).
        for (int* span = (int*)&tokenizer; ((byte*)&tokenizer)[12] == 0; Module1.NextToken(&tokenizer, 0))
        {
            Console.Write("(" + span[1] + "," + span[2] + ") ");
        }
        std.@string text, find, with;
        Module1.InitString(&text, "banana");
        // ReplaceAll returns how many replacements it made, so this prints "bAN!AN!a 2".
        int count = Module1.ReplaceAll(&text, Module1.InitString(&find, "an"), Module1.InitString(&with, "AN!"));
        Console.WriteLine("\n" + new string(Module1.CStr(&text)) + " " + count);
    }
}
