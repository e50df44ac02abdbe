using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Forms.Design.Intellisense
{
  /// <summary>
  /// Reflection helpers used to classify control types while building intellisense schemas.
  /// </summary>
  internal static class TypeHelper
  {
    /// <summary>
    /// Returns a custom attribute of the specified member, based on the
    /// specified attribute type.
    /// </summary>
    /// <param name="mi">The member that is decorated by the custom 
    /// attribute.</param>
    /// <param name="attributeType">The type of the custom 
    /// attribute.</param>
    /// <returns>The attribute object, or null
    /// if not found.</returns>
    internal static Attribute GetCustomAttribute(MemberInfo mi,
        Type attributeType)
    {
      // Null when the member carries no attribute of that type; with several, the first one
      // returned by reflection wins.
      Attribute a = null;
      Attribute[] attrs = Attribute.GetCustomAttributes(
                                  mi, attributeType);
      // Return the first attribute found, 
      // or null if there are none.
      if ((attrs != null) && (attrs.Length != 0))
      {
        a = attrs[0];
      }
      return a;
    }
    #region CodeGen-based
    /// <summary>
    /// A collection here must also expose an int-keyed Item indexer, which is stricter than
    /// IsAttributeCollection.
    /// </summary>
    internal static bool IsCollection(Type type)
    {
      bool rv = IsAttributeCollection(type);

      if (rv)
      {
        rv = (type.GetProperty("Item",
            new Type[] { typeof(int) }) != null);
      }

      return rv;
    }

    /// <summary>
    /// True for ICollection types with any public instance Item property, and for
    /// CssStyleCollection, which is treated as a collection though it is not an ICollection.
    /// </summary>
    internal static bool IsAttributeCollection(Type type)
    {
      bool rv = false;
      if (typeof(ICollection).IsAssignableFrom(type))
      {
        // Several Item overloads (for example int and string indexers) make GetProperty throw
        // AmbiguousMatchException; having more than one indexer still counts as having one.
        try
        {
          rv = (type.GetProperty("Item",
              BindingFlags.Public | BindingFlags.Instance) != null);
        }
        catch (AmbiguousMatchException)
        {
          rv = true;
        }
      }
      else if (type == typeof(CssStyleCollection))
      {
        rv = true;
      }
      return rv;
    }

    /// <summary>
    /// Returns the type that child elements must derive from, or null when children cannot be
    /// inferred.
    /// </summary>
    internal static Type GetParseChildrenType(Type parentType)
    {
      Type itemBaseType = typeof(ITemplate);
      Type controlType = typeof(Control);

      // Template content may hold any control.
      if (parentType == itemBaseType)
      {
        return controlType;
      }

      Type childrenType = null;
      ParseChildrenAttribute pca = (ParseChildrenAttribute)
        TypeHelper.GetCustomAttribute(
        parentType, typeof(ParseChildrenAttribute));
      // Without a ParseChildren attribute, a parser accessor other than Control itself takes child
      // controls; Control alone yields null.
      if (pca == null)
      {
        // IParserAccess.AddParsedSubObject() is equivalent to ChildrenAsProperty == false.
        // If a type implements IParserAccessor, then in implies ChildrenAsProperty == false.
        if (controlType != parentType &&
            typeof(IParserAccessor).IsAssignableFrom(parentType))
        {
          childrenType = controlType;
        }
        return childrenType;
      }
      // Children parsed as controls use the attribute's declared child control type.
      if (!pca.ChildrenAsProperties)
      {
        return pca.ChildControlType;
      }

      // So, if we haven't returned yet, we have a property that is
      // representative of the children. Now, we need the 
      // property.
      if (!String.IsNullOrEmpty(pca.DefaultProperty))
      {
        // An unknown default property name yields null rather than throwing.
        PropertyInfo pi = parentType.GetProperty(pca.DefaultProperty);
        if (pi != null)
        {
          PropertyInfo piItem = null;

          piItem = pi.PropertyType.GetProperty(
              "Item", new Type[] { typeof(int) });
          if (piItem != null)
          {
            childrenType = piItem.PropertyType;
          }
        }
      }
      return childrenType;
    }

    /// <summary>
    /// Primitives, the listed value types and enums are simple; other generic types are complex.
    /// Everything else falls through to simple, including string and most reference types.
    /// </summary>
    internal static bool IsSimpleType(Type type)
    {
      if ((type.IsPrimitive == true) ||
          (type == typeof(DateTime)) ||
          (type == typeof(DateTimeOffset)) ||
          (type == typeof(Guid)) ||
          (type == typeof(decimal)) ||
          (type == typeof(TimeSpan)) ||
          (type == typeof(Unit)) ||
          (type == typeof(FontUnit)))
      {
        return true;
      }
      else if (type.IsEnum)
      {
        return true;
      }
      else if (type.IsGenericType)
      {
        return false;
      }
      return true;
    }


       internal static bool IsComplexType(Type memType)
        {
            return !IsSimpleType(memType);
        }

    #endregion
  }
}
