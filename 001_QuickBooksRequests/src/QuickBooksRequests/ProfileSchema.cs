/*
 * Holds the XML fragments GetSessionId joins to describe the profile operation: its namespace
 * prefix, the required action input (get, update, delete, replace; default get), and profile:*
 * input and output.
 */
using System;
using QuickBooksRequests;

namespace QuickBooksRequests {
  internal class ProfileSchema {
    internal static String NamespaceDeclaration = "<ns prefix='profile' name='http://www.melmetro.com/ns?ProfileOps/v1'/>";
    internal static String ActionInputDeclaration = "<input name=action desc='The action to be performed on the profile.' values='get, update, delete, replace' default='get' req='true'/>";
    internal static String ProfileInputDeclaration = "<input name=profile:* desc='The profile attribute to be manipulated.'/>";
    internal static String ProfileOutputDeclaration = "<output name=profile:* desc='The profile as a result of the action.'/>";
  }
}
