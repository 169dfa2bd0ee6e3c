namespace Eco.Persistence {
	using Eco.Services;

	/// <summary>This interface is implemented by objects that can provide persistence mapper 
	/// objects for a specified type system.</summary>
	/// <seealso cref="AccessMapperProvider"/>
	/// <seealso cref="PostgreSqlMapperProvider"/>
	public interface IPersistencemapperProvider {
		/// <summary>
		/// This method provides the caller with an <see cref="IPersistenceMapper"/> 
		/// object that can be used to access the type system specified by
		/// <paramref name="typeSystemService"/>.
		/// </summary>
		/// <param name="typeSystemService">The type system that the caller wants to use.</param>
		/// <returns>A persistence mapper object that can be used to access the specified type system.</returns>
		IPersistenceMapper GetPersistenceMapper(ITypeSystemService typeSystemService);
		
		/// <summary>This method should be called by a client when it is done using 
		/// the persistence mapper object that was received from a call to the method 
		/// <see cref="GetPersistenceMapper"/>. 
		/// The persistence mapper shoud in all cases be returned to the persistence 
		/// mapper provider by the caller after use.</summary>
		/// <param name="persistenceMapper">The persistence mapper that is no longer used by the caller and should be returned to the persistence mapper provider.</param>
		void ReturnPersistenceMapper(IPersistenceMapper persistenceMapper);
	}
	
}
