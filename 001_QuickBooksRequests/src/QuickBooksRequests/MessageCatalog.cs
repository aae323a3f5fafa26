/*
 * Holds a table of message templates and resolves text against it for one locale. FormatMessage is
 * the entry point: it hands the shared Factory instance, a template and its arguments to
 * LocaleSettings.n. The constructor passes every template to messages.e with the same string as
 * both arguments. Localize consults that table only when the locale matches LocaleSettings.s and
 * otherwise returns the text it was given.
 */
using System;




namespace QuickBooksRequests
{
internal class MessageCatalog : INameResolver
  {
    /// <summary>
    /// Filled only by the constructor and read by Localize.
    /// </summary>
    private KeyedCollection<string,string> messages = null;

    protected internal MessageCatalog()
    {
      messages = new KeyedCollection<string,string>();


      messages.e("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms)");
      messages.e("Error: {0}", "Error: {0}");
      messages.e("Executed table schema query: Table Pattern: [{0}], ", "Executed table schema query: Table Pattern: [{0}], ");
      messages.e("Executed column schema query: [{0}].", "Executed column schema query: [{0}].");
      messages.e("Executed query: [ {0} ].", "Executed query: [ {0} ].");
      messages.e("Executing cache query: [{0}] ", "Executing cache query: [{0}] ");
      // The placeholders are numbered, so callers must supply arguments in this order: query,
      // deleted count, inserted/updated count, then milliseconds.
      messages.e("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
      messages.e("Failed to cache metadata", "Failed to cache metadata");
      messages.e("Failed to open metadata cache", "Failed to open metadata cache");
      messages.e("Opened {0} connection. Version: [{1}].", "Opened {0} connection. Version: [{1}].");
      messages.e(" Edition: [ {0} ].", " Edition: [ {0} ].");
      messages.e("Connection String: {0}.", "Connection String: {0}.");
      messages.e("[Connection: {0}]\t{1}", "[Connection: {0}]\t{1}");
      messages.e(" [Connection: {0}]\t{1}: {2}", " [Connection: {0}]\t{1}: {2}");
      messages.e("Closed {0} connection.", "Closed {0} connection.");
      messages.e("Page successful: {0} results ({1} ms) ", "Page successful: {0} results ({1} ms) ");
      messages.e("NextPage: [ {0} ]. ", "NextPage: [ {0} ]. ");
      messages.e(" Mode: [Schema Only].", " Mode: [Schema Only].");
      // Leading and trailing spaces are part of these registered strings, as in " Success: ".
      messages.e(" Success: ", " Success: ");
      messages.e("{0} results ", "{0} results ");
      messages.e("( {0} ) ms", "( {0} ) ms");
      messages.e("Closing connection: {0}.", "Closing connection: {0}.");
      messages.e("Args: ", "Args: ");

      messages.e("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
      messages.e("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
      messages.e("Submitting Transaction: ", "Submitting Transaction: ");

      messages.e("CREATE TABLE ", "CREATE TABLE ");
      messages.e("PRIMARY KEY ({0}))", "PRIMARY KEY ({0}))");
      messages.e("Running command: {0}", "Running command: {0}");
      messages.e("Command completed successfully: {0}", "Command completed successfully: {0}");
      messages.e("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
      messages.e("Parameters: [{0}].", "Parameters: [{0}].");
      messages.e("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
      messages.e("Set Parameter: [Classname: {0} Name: {1} Value: {2}]", "Set Parameter: [Classname: {0} Name: {1} Value: {2}]");
      messages.e("[{0}] Connected ({1})", "[{0}] Connected ({1})");
      messages.e("[{0}] Disconnected ({1})", "[{0}] Disconnected ({1})");
      messages.e("[{0}] Error ({1})", "[{0}] Error ({1})");
      messages.e(",", ",");

    }

    /// <summary>
    /// Falls back to the given text whenever locale differs from LocaleSettings.s or messages.c
    /// yields null. A null locale makes the Equals call throw.
    /// </summary>
    public string Localize(string locale, string text)
    {
      string str = text;
      if (locale.Equals(LocaleSettings.s))
      {
        string str1 = messages.c(text);
        if (str1 != null)
          str = str1;
      }
      return str;
    }

    /// <summary>
    /// A single shared instance, created when the class is initialized. FormatMessage always uses
    /// it.
    /// </summary>
    public static MessageCatalog Factory = new MessageCatalog();

    /// <summary>
    /// Returns whatever LocaleSettings.n produces for Factory, msg and args. This method passes msg
    /// on as given and does not look it up itself.
    /// </summary>
    public static string FormatMessage(string msg, params object[] args) {

      string ExceptionMessage = LocaleSettings.n(Factory, msg, args);

      return ExceptionMessage;
    }

  }

}
