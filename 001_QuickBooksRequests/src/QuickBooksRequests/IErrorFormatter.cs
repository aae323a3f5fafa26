/*
 * Token-stream callbacks: opening and closing tokens, names, scalar values and indexed values.
 */
namespace QuickBooksRequests
{
  internal interface IErrorFormatter
  {
    void SetScalarValue(string str);
    void CloseToken(string str);
    void OnValueSet(int index, string value);
    void OnNameRead(string str);
    void OpenToken(string str);
  }
}
