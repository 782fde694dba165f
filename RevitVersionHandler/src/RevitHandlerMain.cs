using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitVersionHandler
{
	/// <summary>
	///     Interface to handle versions.
	/// </summary>
	public abstract class RevitHandlerMain
	{
		/// <summary>
		///     The Revit version number.
		/// </summary>
		protected string VersionNumber;

		/// <summary>
		///     The Revit sub version number.
		/// </summary>
		protected string SubVersionNumber;

		/// <summary>
		///     Initializes a new instance of the <see cref="RevitHandlerMain"/> class.
		/// </summary>
		/// <param name="versionNumber">The version number.</param>
		/// <param name="subVersionNumber">The sub version number.</param>
		public RevitHandlerMain(string versionNumber, string subVersionNumber)
		{
			// The version strings are stored exactly as given, with no parsing, null check or
			// format check, so a subclass that compares or converts them must handle null or
			// unexpected text itself. The object-typed parameters and returns throughout this
			// class keep callers from binding to any single API release; each subclass casts them
			// to the types its release provides, and a wrong type shows up only at run time.
			VersionNumber = versionNumber;
			// The sub version is kept separately from the main version, so a subclass can vary its
			// behaviour within one release as well as between releases. Both fields are protected
			// and assigned only here, so they keep the values passed at construction unless a
			// subclass changes them.
			SubVersionNumber = subVersionNumber;
		}

		/// <summary>
		///     Sets the field builder as custom type.
		/// </summary>
		/// <param name="fieldBuilder">The field builder.</param>
		public abstract void SetFieldBuilderAsCustomType(object fieldBuilder);

		/// <summary>
		///     Sets the entity double map.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="doubleMap">The double map.</param>
		public abstract void SetEntityDoubleMap(object entity, IDictionary<string, double> doubleMap);

		/// <summary>
		///     Gets the entity double map.
		/// </summary>
		/// <param name="entity">The entity.</param>
		public abstract IDictionary<string, double> GetEntityDoubleMap(object entity);

		/// <summary>
		///     Sets the entity double result map.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="doubleResultMap">The double result map.</param>
		public abstract void SetEntityDoubleResultMap(object entity, IDictionary<int, double> doubleResultMap);

		/// <summary>
		///     Gets the entity double result map.
		/// </summary>
		/// <param name="entity">The entity.</param>
		public abstract IDictionary<int, double> GetEntityDoubleResultMap(object entity);

		/// <summary>
		///     Sets the transparency.
		/// </summary>
		/// <param name="colouredSurfaceSettings">The colouredSurfaceSettings.</param>
		/// <param name="transparency">The transparency.</param>
		public abstract void SetColouredSurfaceTransparency(object colouredSurfaceSettings, int transparency);

		/// <summary>
		///     Sets the texture properties.
		/// </summary>
		/// <param name="material">The material.</param>
		/// <param name="document">The document.</param>
		/// <param name="matname">The name of the material.</param>
		/// <param name="properties">The properties.</param>
		public abstract void SetTextureProperties(
			object material,
			object document,
			string matname,
			Dictionary<string, object> properties);

		/// <summary>
		///     <para>Gets whether parameter type is the same as ParameterType from external definition.</para>
		/// </summary>
		/// <param name="definition">External definition</param>
		/// <param name="parameterType">Parameter type</param>
		public abstract bool IsDefinitionParameterTypeSameAs(object definition, string parameterType);

		/// <summary>
		///     <para>Initialises and returns an instance of ExternalDefinition for version specific use.</para>
		/// </summary>
		/// <param name="parameterType">Storage type.</param>
		/// <param name="paramName">Parameter name.</param>
		public abstract object CreateExternalDefinitionOptions(string parameterType, string paramName);

		/// <summary>
		///     <para>Gets TextNoteType by textFamilyName.</para>
		/// </summary>
		/// <param name="document">Revit document. Revit side variable.</param>
		/// <param name="textFamilyName">Family name.</param>
		public abstract object GetTextNoteType(object document, string textFamilyName);

		/// <summary>
		///     <para>Compares Tagged Local ElementId Values of IndependentTag and argument of type object.</para>
		/// </summary>
		/// <param name="independentTag">The IndependentTag whos Tagged Elements ID value is used as a basis for comparison.</param>
		/// <param name="entityId">The entityId that value is wished to be compared against.</param>
		public abstract bool IsTaggedLocalElementIdSameAs(object independentTag, object entityId);

		/// <summary>
		///     Gets the element id as object.
		/// </summary>
		/// <param name="elementId">The element id.</param>
		public abstract object GetElementIdAsObject(object elementId);

		/// <summary>
		///     Gets the element id as the internal long value.
		/// </summary>
		/// <param name="elementId">The element id.</param>
		public abstract long GetElementIdAsLongValue(object elementId);

		/// <summary>
		///     <para>Creates and returns an instance of ElementId using the argument of type object.</para>
		/// </summary>
		/// <param name="elementIdValue">The value of the ElementId.</param>
		public abstract ElementId CreateElementId(object elementIdValue);

		/// <summary>
		/// Gets the identifier map.
		/// </summary>
		/// <param name="idMapName">Name of the identifier map.</param>
		/// <param name="schemaEntity">The schema entity.</param>
		public abstract Dictionary<string, object> GetIdMap(string idMapName, object schemaEntity);

		/// <summary>
		/// Sets the identifier map.
		/// </summary>
		/// <param name="idMapName">Name of the identifier map.</param>
		/// <param name="schemaEntity">The schema entity.</param>
		/// <param name="idMap">The identifier map.</param>
		public abstract void SetIdMap(
			string idMapName,
			object schemaEntity,
			Dictionary<string, object> idMap);

		/// <summary>
		///     Gets the built-in parameter by its name, as the release declares it.
		/// </summary>
		/// <param name="parameterName">The name, e.g. "TEXT_SIZE".</param>
		public virtual object GetBuiltInParameter(string parameterName)
		{
			return System.Enum.Parse(typeof(BuiltInParameter), parameterName);
		}

		/// <summary>
		///     Gets the application that holds the document.
		/// </summary>
		/// <param name="document">The document.</param>
		public virtual Autodesk.Revit.ApplicationServices.Application GetApplicationFromDocument(object document)
		{
			return (document as Document)?.Application;
		}
	}
}
