/*
 * Builds an object from an assembly file by type name with constructor arguments and returns it
 * through the invocation interface, or null when that fails.
 */
using System;
using System.Runtime.Remoting ;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;
using System.Reflection;

namespace PrognosisRemoteLoader
{   
   public class RemoteLoaderFactory:MarshalByRefObject
   {
       private const BindingFlags bfi = BindingFlags.Public | BindingFlags.Instance | BindingFlags.CreateInstance;

       public IRemoteInterface Create(string assemblyFile , string typeName , object[] constructArgs)
       {
           try
           {
               // Type name lookup ignores case, and only public instance constructors are
               // considered.
               ObjectHandle oh = Activator.CreateInstanceFrom(assemblyFile , typeName, true , bfi, null , constructArgs,null ,null,null );
               // Yields null when the created type does not implement the interface.
               return oh.Unwrap() as IRemoteInterface ;
           }
           catch (Exception e) 
           {
               // Load and construction exceptions also end as null, so callers must check the
               // result.
               return null; 
           }           
       }
   }
}
