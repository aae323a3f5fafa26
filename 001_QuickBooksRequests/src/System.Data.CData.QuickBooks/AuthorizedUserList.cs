/*
 * Presents a list of LoginInfo objects as a list of AuthorizedUser objects. AuthorizedUser values
 * are unwrapped to their underlying object on the way in, and stored elements are wrapped in an
 * AuthorizedUser on the way out; null passes through unchanged in both directions. Every mutating
 * member checks the readOnly flag fixed at construction and throws NotSupportedException when it
 * is set, while reads go straight to the inner list. Enumeration hands the inner list's enumerator
 * and the Wrap method to AuthorizedUserEnumerator, which applies the same wrapping each time
 * Current is read.
 */
using System.Collections;
using System.Collections.Generic;
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
 public sealed class AuthorizedUserList : ICloneable, IList<AuthorizedUser>, IList {
  /// <summary>
  /// Holds the unwrapped elements. Wrap casts anything that is not already an AuthorizedUser to
  /// LoginInfo, so an element of any other type makes reads throw InvalidCastException.
  /// </summary>
  private IList m_List = null;
  /// <summary>
  /// IsReadOnly reports this flag, not the inner list's own setting.
  /// </summary>
  private bool readOnly = false;
  internal AuthorizedUserList(IList list, bool readOnly) {
   m_List = list;
   this.readOnly = readOnly;
  }
  public int Count {
   get {
    int __retVal = m_List.Count;
    return __retVal;
   }
  }
  public bool IsSynchronized {
   get {
    bool __retVal = m_List.IsSynchronized;
    return __retVal;
   }
  }
  public object SyncRoot {
   get {
    object __retVal = m_List.SyncRoot;
    return __retVal;
   }
  }
  public void Add(AuthorizedUser value) {
   if (!readOnly) m_List.Add(UnwrapHelper(value));
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  public void AddRange(AuthorizedUserList coll) {
   // Each entry is cloned before Add, so this list receives copies rather than the instances held
   // in coll. On a read-only list the first Add throws and nothing is added.
   foreach(AuthorizedUser __entry in coll){
    Add((AuthorizedUser)__entry.Clone());
   }
  }
  public void Clear() {
   if (!readOnly) m_List.Clear();
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  public bool Contains(AuthorizedUser value) {
   // Lookups compare the unwrapped objects, so a match depends on the inner list's equality test
   // on those objects, not on the AuthorizedUser wrappers.
   bool __retVal = m_List.Contains(UnwrapHelper(value));
   return __retVal;
  }
  public int IndexOf(AuthorizedUser value) {
   int __retVal = m_List.IndexOf(UnwrapHelper(value));
   return __retVal;
  }
  public void Insert(int index, AuthorizedUser value) {
   if (!readOnly) m_List.Insert(index, UnwrapHelper(value));
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  public bool IsFixedSize {
   get {
    bool __retVal = m_List.IsFixedSize;
    return __retVal;
   }
  }
  public bool IsReadOnly {
   get {
    bool __retVal = readOnly;
    return __retVal;
   }
  }
  public AuthorizedUser this[ int index ] {
   get {
    // For a stored LoginInfo, each read builds a new AuthorizedUser, so two reads of the same
    // index give two different wrapper objects.
    AuthorizedUser __retVal = (AuthorizedUser)WrapHelper(m_List[index]);
    return __retVal;
   }
   set {
    if (!readOnly) m_List[index] = UnwrapHelper(value);
    else throw new NotSupportedException("Operation prohibited: list is read-only.");
   }
  }
  public bool Remove(AuthorizedUser value) {
   if (!readOnly) {
    // The inner Remove returns nothing, so presence is tested first. The result tells whether the
    // value was in the list before the removal.
    bool __retVal = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return __retVal;
   }
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  public void RemoveAt(int index) {
   if (!readOnly) m_List.RemoveAt(index);
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  IEnumerator IEnumerable.GetEnumerator() {
   IEnumerator __retVal = new AuthorizedUserEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
   return __retVal;
  }
  public int Add(object value) {
   if (!readOnly) {
    // Returns the index reported by the inner list's Add. An argument that is neither LoginInfo
    // nor AuthorizedUser fails the cast in Unwrap.
    int __retVal = m_List.Add(UnwrapHelper(value));
    return __retVal;
   }
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  public bool Contains(object value) {
   bool __retVal = m_List.Contains(UnwrapHelper(value));
   return __retVal;
  }
  public int IndexOf(object value) {
   int __retVal = m_List.IndexOf(UnwrapHelper(value));
   return __retVal;
  }
  public void Insert(int index, object value) {
   if (!readOnly) m_List.Insert(index, UnwrapHelper(value));
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  object IList.this[ int index ] {
   get {
    object __retVal = WrapHelper(m_List[index]);
    return __retVal;
   }
   set {
    if (!readOnly) m_List[index] = UnwrapHelper(value);
    else throw new NotSupportedException("Operation prohibited: list is read-only.");
   }
  }
  public void Remove(object value) {
   if (!readOnly) m_List.Remove(UnwrapHelper(value));
   else throw new NotSupportedException("Operation prohibited: list is read-only.");
  }
  public void CopyTo(System.Array array, int index) {
   // Copying stops at whichever runs out first, the list or the array, and does not throw. With 5
   // items, an array of length 4 and index 2, only items 0 and 1 are copied, into slots 2 and 3.
   IEnumerator en = m_List.GetEnumerator();
   while(en.MoveNext() && index < array.Length ) array.SetValue(WrapHelper(en.Current), index++);
  }
  private static object Wrap(object o) {
   object __retVal;
   if (o is AuthorizedUser) __retVal = o;
   else __retVal = new AuthorizedUser((LoginInfo) o);
   return __retVal;
  }
  private static object Unwrap(object o) {
   object __retVal;
   if (o is LoginInfo) __retVal = o;
   else __retVal = ((AuthorizedUser) o).Unwrap();
   return __retVal;
  }
  public void CopyTo(AuthorizedUser[] array, int index) {
   IEnumerator en = GetEnumerator();
   while(en.MoveNext() && index < array.Length ) array.SetValue(en.Current, index++);
  }
  public IEnumerator<AuthorizedUser> GetEnumerator() {
   IEnumerator<AuthorizedUser> __retVal = new AuthorizedUserEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
   return __retVal;
  }
  public object Clone() {
   // The copy is built from each element's Clone result and keeps this list's read-only flag.
   ConnectionList __retList = new ConnectionList();
   for (int i = 0; i < Count; i++)
    __retList.Add(this[i].Clone());
   AuthorizedUserList __retVal = new AuthorizedUserList(__retList, readOnly);
   return __retVal;
  }
  private object WrapHelper(object o) {
   object __retVal = (o == null) ? null : Wrap(o);
   return __retVal;
  }
  private object UnwrapHelper(object o) {
   object __retVal = (o == null) ? null : Unwrap(o);
   return __retVal;
  }
 }
 /// <summary>
 /// Forwards MoveNext and Reset to the wrapped enumerator and passes each Current through the
 /// transform delegate. Null elements stay null.
 /// </summary>
 public class AuthorizedUserEnumerator : IEnumerator<AuthorizedUser> {
  private ObjectTransform Wrap;
  private IEnumerator m_Enumerator = null;
  internal AuthorizedUserEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
   m_Enumerator = enumerator;
   Wrap = wrap;
  }
  public AuthorizedUser Current {
   get {
    AuthorizedUser __retVal = (AuthorizedUser)WrapHelper(m_Enumerator.Current);
    return __retVal;
   }
  }
  object IEnumerator.Current {
   get {
    object __retVal = WrapHelper(m_Enumerator.Current);
    return __retVal;
   }
  }
  protected object WrapHelper(object o) {
   object __retVal = (o == null) ? null : Wrap(o);
   return __retVal;
  }

  public bool MoveNext() {
   bool __retVal = m_Enumerator.MoveNext();
   return __retVal;
  }

  public void Reset() {
   m_Enumerator.Reset();
  }

  public void Dispose() {
   // Only drops the inner enumerator reference; any later call on this enumerator throws
   // NullReferenceException.
   m_Enumerator = null;
  }
 }
}
