namespace QuaraNo.Common
{
    public static class Types
    {
        /// <summary>
        /// Concrete classes in the loaded assemblies that implement (or derive from) the given type.
        /// </summary>
        public static IEnumerable<Type> FindTypesWithInterface(Type interfaceType)
        {
            ArgumentNullException.ThrowIfNull(interfaceType);
            return TypeResolveHelper.FindConcreteTypes(interfaceType, AppDomain.CurrentDomain.GetAssemblies()).ToList();
        }
    }
}
