#pragma warning disable 1591

// Written by hand: the XAML type information the XAML compiler generates for the app (XamlTypeInfo.g.cs), through
// which the XAML parser finds the app's own types (pages, controls, converters) that the .xaml files name. The
// compiler lists each type and member; here they are read by reflection, since there is no XAML compiler here.

namespace MovieMaker {


    public sealed partial class App : global::Windows.UI.Xaml.Markup.IXamlMetadataProvider {

        private global::MovieMaker.MovieMaker_XamlTypeInfo.XamlTypeInfoProvider _provider;

        private global::MovieMaker.MovieMaker_XamlTypeInfo.XamlTypeInfoProvider Provider {
            get { return _provider ?? (_provider = new global::MovieMaker.MovieMaker_XamlTypeInfo.XamlTypeInfoProvider()); }
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(global::System.Type type) {
            return Provider.GetXamlTypeByType(type);
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlType(string fullName) {
            return Provider.GetXamlTypeByName(fullName);
        }

        public global::Windows.UI.Xaml.Markup.XmlnsDefinition[] GetXmlnsDefinitions() {
            return new global::Windows.UI.Xaml.Markup.XmlnsDefinition[0];
        }
    }
}

namespace MovieMaker.MovieMaker_XamlTypeInfo {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Markup;


    internal class XamlTypeInfoProvider {

        private readonly Dictionary<Type, IXamlType> _xamlTypes = new Dictionary<Type, IXamlType>();

        // The app's own assembly and RennoNo's, whose payment page (ZenbedorBrowser) the app navigates to.
        private static readonly Assembly[] UserAssemblies = { typeof(App).GetTypeInfo().Assembly, typeof(global::RennoNo.Payment2).GetTypeInfo().Assembly };

        private static bool IsUserType(Type type) {
            return UserAssemblies.Contains(type.GetTypeInfo().Assembly);
        }

        // The parser asks for the app's own types; the framework knows its own.
        public IXamlType GetXamlTypeByName(string fullName) {
            Type type = string.IsNullOrEmpty(fullName) ? null : UserAssemblies.Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            return type == null ? null : GetXamlTypeByType(type);
        }

        public IXamlType GetXamlTypeByType(Type type) {
            return type != null && IsUserType(type) ? Describe(type) : null;
        }

        // A user type's base or member type may be one of the framework's: that one is described by name only.
        public IXamlType Describe(Type type) {
            if (type == null)
                return null;
            IXamlType xamlType;
            if (!_xamlTypes.TryGetValue(type, out xamlType)) {
                xamlType = IsUserType(type) ? (IXamlType)new XamlUserType(this, type) : new XamlSystemBaseType(type);
                _xamlTypes[type] = xamlType;
            }
            return xamlType;
        }
    }


    internal class XamlSystemBaseType : IXamlType {

        private readonly Type _underlyingType;

        public XamlSystemBaseType(Type underlyingType) {
            _underlyingType = underlyingType;
        }

        public string FullName { get { return _underlyingType.FullName; } }
        public Type UnderlyingType { get { return _underlyingType; } }

        public virtual IXamlType BaseType { get { throw new NotImplementedException(); } }
        public virtual IXamlMember ContentProperty { get { throw new NotImplementedException(); } }
        public virtual IXamlMember GetMember(string name) { throw new NotImplementedException(); }
        public virtual bool IsArray { get { throw new NotImplementedException(); } }
        public virtual bool IsCollection { get { throw new NotImplementedException(); } }
        public virtual bool IsConstructible { get { throw new NotImplementedException(); } }
        public virtual bool IsDictionary { get { throw new NotImplementedException(); } }
        public virtual bool IsMarkupExtension { get { throw new NotImplementedException(); } }
        public virtual bool IsBindable { get { throw new NotImplementedException(); } }
        public virtual IXamlType ItemType { get { throw new NotImplementedException(); } }
        public virtual IXamlType KeyType { get { throw new NotImplementedException(); } }
        public virtual object ActivateInstance() { throw new NotImplementedException(); }
        public virtual void AddToMap(object instance, object key, object item) { throw new NotImplementedException(); }
        public virtual void AddToVector(object instance, object item) { throw new NotImplementedException(); }
        public virtual void RunInitializer() { throw new NotImplementedException(); }
        public virtual object CreateFromString(string input) { throw new NotImplementedException(); }
    }


    internal class XamlUserType : XamlSystemBaseType {

        private readonly XamlTypeInfoProvider _provider;
        private readonly TypeInfo _info;

        public XamlUserType(XamlTypeInfoProvider provider, Type underlyingType) : base(underlyingType) {
            _provider = provider;
            _info = underlyingType.GetTypeInfo();
        }

        public override IXamlType BaseType { get { return _provider.Describe(_info.BaseType); } }

        public override IXamlMember ContentProperty {
            get {
                ContentPropertyAttribute attribute = _info.GetCustomAttribute<ContentPropertyAttribute>(true);
                return attribute == null ? null : GetMember(attribute.Name);
            }
        }

        public override IXamlMember GetMember(string name) {
            PropertyInfo property = UnderlyingType.GetRuntimeProperty(name);
            if (property != null)
                return new XamlMember(_provider, this, name, property.PropertyType, property, null, null);
            // An attached property: static GetName/SetName methods.
            MethodInfo getter = UnderlyingType.GetRuntimeMethods().FirstOrDefault(m => m.IsStatic && m.Name == "Get" + name && m.GetParameters().Length == 1);
            MethodInfo setter = UnderlyingType.GetRuntimeMethods().FirstOrDefault(m => m.IsStatic && m.Name == "Set" + name && m.GetParameters().Length == 2);
            return getter == null ? null : new XamlMember(_provider, this, name, getter.ReturnType, null, getter, setter);
        }

        public override bool IsArray { get { return UnderlyingType.IsArray; } }
        public override bool IsCollection { get { return typeof(IList).GetTypeInfo().IsAssignableFrom(_info); } }
        public override bool IsConstructible { get { return !_info.IsAbstract && _info.DeclaredConstructors.Any(c => c.IsPublic && !c.IsStatic && c.GetParameters().Length == 0); } }
        public override bool IsDictionary { get { return typeof(IDictionary).GetTypeInfo().IsAssignableFrom(_info); } }
        public override bool IsMarkupExtension { get { return typeof(MarkupExtension).GetTypeInfo().IsAssignableFrom(_info); } }
        public override bool IsBindable { get { return _info.GetCustomAttribute<Windows.UI.Xaml.Data.BindableAttribute>() != null; } }
        public override IXamlType ItemType { get { return null; } }
        public override IXamlType KeyType { get { return null; } }

        public override object ActivateInstance() {
            return Activator.CreateInstance(UnderlyingType);
        }

        public override void AddToMap(object instance, object key, object item) {
            ((IDictionary)instance).Add(key, item);
        }

        public override void AddToVector(object instance, object item) {
            ((IList)instance).Add(item);
        }

        public override void RunInitializer() {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(UnderlyingType.TypeHandle);
        }

        public override object CreateFromString(string input) {
            return _info.IsEnum ? Enum.Parse(UnderlyingType, input) : Convert.ChangeType(input, UnderlyingType);
        }
    }


    internal class XamlMember : IXamlMember {

        private readonly XamlTypeInfoProvider _provider;
        private readonly PropertyInfo _property;
        private readonly MethodInfo _getter;
        private readonly MethodInfo _setter;
        private readonly Type _type;

        public XamlMember(XamlTypeInfoProvider provider, IXamlType targetType, string name, Type type, PropertyInfo property, MethodInfo getter, MethodInfo setter) {
            _provider = provider;
            TargetType = targetType;
            Name = name;
            _type = type;
            _property = property;
            _getter = getter;
            _setter = setter;
        }

        public string Name { get; private set; }
        public IXamlType TargetType { get; private set; }
        public IXamlType Type { get { return _provider.Describe(_type); } }
        public bool IsAttachable { get { return _property == null; } }
        public bool IsReadOnly { get { return _property != null ? _property.SetMethod == null || !_property.SetMethod.IsPublic : _setter == null; } }

        public bool IsDependencyProperty {
            get {
                return TargetType.UnderlyingType.GetRuntimeProperties().Any(p => p.Name == Name + "Property" && p.PropertyType == typeof(DependencyProperty))
                    || TargetType.UnderlyingType.GetRuntimeFields().Any(f => f.Name == Name + "Property" && f.FieldType == typeof(DependencyProperty));
            }
        }

        public object GetValue(object instance) {
            return _property != null ? _property.GetValue(instance) : _getter.Invoke(null, new[] { instance });
        }

        public void SetValue(object instance, object value) {
            if (_property != null)
                _property.SetValue(instance, value);
            else
                _setter.Invoke(null, new[] { instance, value });
        }
    }
}

#pragma warning restore 1591
