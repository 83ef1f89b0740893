/*
 * Pairs a ResultType with a value of type T.
 */
namespace Applications.Mobile.BLL
{
    public class Response<T>
    {
        public ResultType Type { get; set; }

        public T Value { get; set; }
    }
}
