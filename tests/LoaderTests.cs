/*
 * Tests the component loader against a factory created in a fresh AppDomain. A Doubler is made
 * from a file and a type name with constructor arguments, and is then called by method name.
 * Create gives null when the file is missing or the named type does not implement
 * IRemoteInterface.
 */
using System;
using PrognosisRemoteLoader;
using Xunit;

public class Doubler : MarshalByRefObject, IRemoteInterface
{
    private readonly int factor;

    public Doubler(int factor)
    {
        this.factor = factor;
    }

    public int Times(int value)
    {
        return value * factor;
    }

    public object Invoke(string lcMethod, object[] Parameters)
    {
        return GetType().GetMethod(lcMethod).Invoke(this, Parameters);
    }
}

public class LoaderTests
{
    private static RemoteLoaderFactory FactoryInNewDomain()
    {
        Type type = typeof(RemoteLoaderFactory);
        return (RemoteLoaderFactory)AppDomain.CreateDomain("components").CreateInstanceFromAndUnwrap(type.Assembly.Location, type.FullName);
    }

    [Fact]
    public void CreatesByNameInTheFactorysDomainAndInvokesByName()
    {
        // The name is passed as "DOUBLER" for the class Doubler, so the test expects the lookup to
        // ignore case. Factor 3 times 7 gives 21.
        IRemoteInterface component = FactoryInNewDomain().Create(typeof(Doubler).Assembly.Location, "DOUBLER", new object[] { 3 });
        Assert.Equal(21, component.Invoke("Times", new object[] { 7 }));
        // A transparent proxy shows that the object lives in the factory's domain, not in the
        // test's.
        Assert.True(System.Runtime.Remoting.RemotingServices.IsTransparentProxy(component));
    }

    [Fact]
    public void GivesNullForAMissingFileOrATypeThatIsNoRemoteInterface()
    {
        RemoteLoaderFactory factory = FactoryInNewDomain();
        Assert.Null(factory.Create("missing.dll", "Doubler", new object[] { 3 }));
        Assert.Null(factory.Create(typeof(Doubler).Assembly.Location, "LoaderTests", new object[0]));
    }
}
