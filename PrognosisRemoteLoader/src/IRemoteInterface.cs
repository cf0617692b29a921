/*
 * A contract for invoking a method by name with an argument array.
 */
namespace PrognosisRemoteLoader
{
    public interface IRemoteInterface
    {
        object Invoke(string lcMethod, object[] Parameters);
    }
}
