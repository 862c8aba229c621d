/*
 * Manages Acumatica generic inquiries used by the reports. It lists inquiries exposed through
 * OData and creates or deletes inquiry designs through the SOAP screen API on screen SM208000. A
 * design is built from an XML template embedded in this assembly: the template is chosen by server
 * version, turned into an ordered command list and submitted once with a final Save. Inquiry
 * names, modules and the set of known entity types are all read from AcumaticaEntityAttribute on
 * types in this assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using Talbevia.Reports.AcumaticaSoap;
using Talbevia.Reports.Connection.AcumaticaVersion;
using Talbevia.Reports.RestApi;
using Talbevia.Reports.SoapApi;
using Talbevia.Reports.Properties;
using Action = Talbevia.Reports.AcumaticaSoap.Action;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Inquiry
{
	class InquiryManager : IManageInquiry
	{
		/// <summary>
		/// The screen that every create and delete submission targets.
		/// </summary>
		const string GIScreenID = "SM208000";
		/// <summary>
		/// Set as the SitemapParent of each inquiry created here.
		/// </summary>
		const string SiteMapHiddenNodeID = "84351BC9-BF6C-48B5-9DEA-F8207283B64A";

		/// <summary>
		/// Left writable on purpose, because GetODataInquiryListAsync can switch its
		/// MultiTenantSite flag off.
		/// </summary>
		AcumaticaConnection _connection;
		readonly IGetAuthorizationHeader _authorizationHeaderGetter;
		readonly IConcurrentAcumaticaRequestScope _concurrentAcumaticaRequestScope;
		readonly IIs2018R2OrNewer _is2018R2OrNewer;
		readonly IIs2019R1OrNewer _is2019R1OrNewer;
		readonly ILoginSoap _loginSoap;

		public InquiryManager(
			AcumaticaConnection connection,
			IGetAuthorizationHeader authorizationHeaderGetter,  IConcurrentAcumaticaRequestScope concurrentAcumaticaRequestScope,
			ILoginSoap loginSoap,
			IIs2018R2OrNewer is2018R2OrNewer,
			IIs2019R1OrNewer is2019R1OrNewer)
		{
			_connection = connection;
			_authorizationHeaderGetter = authorizationHeaderGetter;
			_concurrentAcumaticaRequestScope = concurrentAcumaticaRequestScope;
			_loginSoap = loginSoap;
			_is2018R2OrNewer = is2018R2OrNewer;
			_is2019R1OrNewer = is2019R1OrNewer;
		}



		/// <summary>
		/// Returns the href of every collection in the OData service document; duplicates collapse,
		/// and the set is empty when there are no collections.
		/// </summary>
		public async Task<HashSet<string>> GetODataInquiryListAsync()
		{
			var xmlDoc = new XmlDocument();

			// The loop ends only with a successful load (break) or a rethrow. A 401 or 404 while
			// MultiTenantSite is true clears the flag and tries again, reading ODataBaseUrl
			// afresh. A second such failure rethrows, because the flag is then false, so there are
			// at most two attempts.
			while (true)
			{
				// A request scope is entered for each attempt and disposed at the end of that
				// iteration, including after break.
				using (await _concurrentAcumaticaRequestScope.EnterAsync())
				{
					try
					{
						var webRequest = WebRequest.Create(_connection.ODataBaseUrl);
						webRequest.Headers["Authorization"] = _authorizationHeaderGetter.GetAuthorizationHeader();
						using (var response = (HttpWebResponse) await webRequest.GetResponseAsync().ConfigureAwait(false))
						{
							// Namespaces is turned off so the unprefixed XPath below matches the
							// service document's elements. A null XmlResolver keeps external
							// resources from being resolved.
							using (var reader = new XmlTextReader(response.GetResponseStream()) {Namespaces = false, XmlResolver = null})
							{
								xmlDoc.Load(reader);
							}
						}
						break;
					}
					catch (WebException e)
					{
						if (e.Response is HttpWebResponse response &&
							(response.StatusCode == HttpStatusCode.Unauthorized ||
							response.StatusCode == HttpStatusCode.NotFound) && _connection.MultiTenantSite)
						{
							_connection.MultiTenantSite = false;
						}
						else
						{
							throw;
						}
					}
				}
			}

			var result = new HashSet<string>();
			foreach (XmlNode node in xmlDoc.SelectNodes("/service/workspace/collection"))
			{
				result.Add(node.Attributes["href"].Value);
			}

			return result;
		}

		/// <summary>
		/// entityType must carry AcumaticaEntityAttribute; otherwise the null result makes the
		/// property access throw.
		/// </summary>
		public string GetInquiryName(Type entityType) => entityType.GetCustomAttribute<AcumaticaEntityAttribute>().Endpoint;

		public string GetInquiryModule(Type entityType) => entityType.GetCustomAttribute<AcumaticaEntityAttribute>().Module;

		/// <summary>
		/// Logs in, selects the design whose name is the entity's Endpoint, deletes it, and logs
		/// out in the finally block even when the submission fails.
		/// </summary>
		public async Task DeleteInquiryAsync(Type entityType)
		{
			var entityAttribute = entityType.GetCustomAttribute<AcumaticaEntityAttribute>();
			var screen = await _loginSoap.LoginAsync(_connection);
			try
			{
				try
				{
					var commands = new List<Command>();
					// Cancel clears the screen, committing Name loads the design with that name,
					// and Delete then acts on the loaded design.
					commands.Add(new Key {ObjectName = "Designs", FieldName = "Name", Value = "=[Designs.Name]"});
					commands.Add(new Action {ObjectName = "Designs", FieldName = "Cancel"});
					commands.Add(new Value {ObjectName = "Designs", FieldName = "Name", Value = entityAttribute.Endpoint, Commit = true});
					commands.Add(new Action {FieldName = "Delete", ObjectName = "Designs"});
					await screen.SubmitAsync(GIScreenID, commands.ToArray());
				}
				catch (Exception e)
				{
					// Any failure is rethrown as ApplicationException naming the inquiry, with the
					// original kept as the inner exception.
					throw new ApplicationException(string.Format(Resources.CannotDeleteInquiry, entityAttribute.Endpoint), e);
				}
			}
			finally
			{
				await screen.LogoutAsync();
			}
		}

		/// <summary>
		/// Submits a complete inquiry design in one SubmitAsync call. Each row follows the same
		/// pattern: NewRow, field values, and Commit on the last value of the row.
		/// </summary>
		public async Task CreateInquiryAsync(Type entityType)
		{
			var entityAttribute = entityType.GetCustomAttribute<AcumaticaEntityAttribute>();
			string fullName;
			// Older templates are checked from the oldest version rule first: a pre-2018R2 name
			// wins over a pre-2019R1 one when both apply.
			if (!string.IsNullOrEmpty(entityAttribute.EndpointPre2018R2) && !await _is2018R2OrNewer.IsNewerAsync())
			{
				// For example, with EndpointPre2018R2 set to "X" and a server older than 2018R2,
				// the resource read is "Talbevia.Reports.Inquiries.X.xml".
				fullName = "Talbevia.Reports.Inquiries." + entityAttribute.EndpointPre2018R2 + ".xml";
			}
			else if (!string.IsNullOrEmpty(entityAttribute.EndpointPre2019R1) && !await _is2019R1OrNewer.IsNewerAsync())
			{
				fullName = "Talbevia.Reports.Inquiries." + entityAttribute.EndpointPre2019R1 + ".xml";
			}
			else
			{
				fullName = "Talbevia.Reports.Inquiries." + entityAttribute.Endpoint + ".xml";
			}

			// The template is loaded before login, so a bad resource name fails before any session
			// is opened.
			var doc = LoadXmlDocumentFromResource(fullName);

			var screen = await _loginSoap.LoginAsync(_connection);

			var commands = new List<Command>();

			// Only the first GIDesign row is read; every later query is relative to it.
			var designNode = doc.SelectSingleNode("//data-set/data/GIDesign/row");
			commands.Add(new Key {ObjectName = "Designs", FieldName = "Name", Value = "=[Designs.Name]"});
			commands.Add(new Action {ObjectName = "Designs", FieldName = "Cancel"});
			commands.Add(new Value {ObjectName = "Designs", FieldName = "Name", Value = designNode.Attributes["Name"].Value, Commit = true});
			commands.Add(new Value {ObjectName = "Designs", FieldName = nameof(AcumaticaCustomInquiry.SitemapParent), Value = SiteMapHiddenNodeID});
			commands.Add(new Value {ObjectName = "Designs", FieldName = nameof(AcumaticaCustomInquiry.ExposeViaOData), Value = designNode.Attributes["ExposeViaOData"].Value});
			// Visible is filled from the same ExposeViaOData attribute.
			commands.Add(new Value {ObjectName = "Designs", FieldName = nameof(AcumaticaCustomInquiry.Visible), Value = designNode.Attributes["ExposeViaOData"].Value});

			// Tables are added in document order; each row is committed on Name after its Alias is
			// set.
			foreach (XmlNode tableNode in designNode.SelectNodes("GITable"))
			{
				commands.Add(new NewRow {ObjectName = "Tables"});
				commands.Add(new Value {ObjectName = "Tables", FieldName = nameof(AcumaticaTableJoin.Alias), Value = tableNode.Attributes["Alias"].Value});
				commands.Add(new Value {ObjectName = "Tables", FieldName = nameof(AcumaticaTableJoin.Name), Value = tableNode.Attributes["Name"].Value, Commit = true});
			}

			// Relations from all tables are sorted together by LineNbr, so the order is global
			// rather than per table. A missing or non-numeric LineNbr makes int.Parse throw.
			// ParentTable is taken from the Alias of the enclosing GITable.
			foreach (XmlNode relationNode in designNode.SelectNodes("GITable/GIRelation")
			                                            .OfType<XmlNode>()
			                                            .OrderBy(n => int.Parse(n.Attributes["LineNbr"].Value)))
			{
				commands.Add(new NewRow {ObjectName = "Relations"});
				commands.Add(new Value {ObjectName = "Relations", FieldName = nameof(AcumaticaTableRelationJoin.IsActive), Value = relationNode.Attributes["IsActive"].Value});
				commands.Add(new Value {ObjectName = "Relations", FieldName = nameof(AcumaticaTableRelationJoin.ParentTable), Value = relationNode.ParentNode.Attributes["Alias"].Value});
				commands.Add(new Value {ObjectName = "Relations", FieldName = nameof(AcumaticaTableRelationJoin.JoinType), Value = relationNode.Attributes["JoinType"].Value});
				commands.Add(new Value {ObjectName = "Relations", FieldName = nameof(AcumaticaTableRelationJoin.ChildTable), Value = relationNode.Attributes["ChildTable"].Value, Commit = true});
				// Join conditions are added right after their relation's row and sorted by LineNbr
				// within that relation.
				foreach (XmlNode onNode in relationNode.SelectNodes("GIOn")
				                                       .OfType<XmlNode>()
				                                       .OrderBy(n => int.Parse(n.Attributes["LineNbr"].Value)))
				{
					commands.Add(new NewRow {ObjectName = "JoinConditions"});
					// Optional attributes such as OpenBrackets and CloseBrackets are sent only
					// when present in the template.
					if (onNode.Attributes["OpenBrackets"] != null)
					{
						commands.Add(new Value {ObjectName = "JoinConditions", FieldName = nameof(AcumaticaTableRelationOnJoin.OpenBrackets), Value = onNode.Attributes["OpenBrackets"].Value});
					}

					// Field names are wrapped in single quotes, so ParentField InventoryID is sent
					// as 'InventoryID'. ChildField is sent the same way.
					commands.Add(new Value {ObjectName = "JoinConditions", FieldName = nameof(AcumaticaTableRelationOnJoin.ParentField), Value = $"'{onNode.Attributes["ParentField"].Value}'"});
					commands.Add(new Value {ObjectName = "JoinConditions", FieldName = nameof(AcumaticaTableRelationOnJoin.Condition), Value = onNode.Attributes["Condition"].Value});
					commands.Add(new Value {ObjectName = "JoinConditions", FieldName = nameof(AcumaticaTableRelationOnJoin.ChildField), Value = $"'{onNode.Attributes["ChildField"].Value}'"});
					if (onNode.Attributes["CloseBrackets"] != null)
					{
						commands.Add(new Value {ObjectName = "JoinConditions", FieldName = nameof(AcumaticaTableRelationOnJoin.CloseBrackets), Value = onNode.Attributes["CloseBrackets"].Value});
					}

					commands.Add(new Value {ObjectName = "JoinConditions", FieldName = nameof(AcumaticaTableRelationOnJoin.Operation), Value = onNode.Attributes["Operation"].Value, Commit = true});
				}
			}

			// Results from all tables are sorted together by LineNbr, and each result's ObjectName
			// is the Alias of its parent GITable.
			foreach (XmlNode resultNode in designNode.SelectNodes("GITable/GIResult")
			                                          .OfType<XmlNode>()
			                                          .OrderBy(n => int.Parse(n.Attributes["LineNbr"].Value)))
			{
				commands.Add(new NewRow {ObjectName = "Results"});
				commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.IsActive), Value = resultNode.Attributes["IsActive"].Value});
				commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.ObjectName), Value = resultNode.ParentNode.Attributes["Alias"].Value});
				commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.Field), Value = $"'{resultNode.Attributes["Field"].Value}'"});
				if (resultNode.Attributes["SchemaField"] != null)
				{
					commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.SchemaField), Value = resultNode.Attributes["SchemaField"].Value});
				}

				commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.IsVisible), Value = resultNode.Attributes["IsVisible"].Value});
				commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.DefaultNav), Value = resultNode.Attributes["DefaultNav"].Value});
				if (resultNode.Attributes["AggregateFunction"] != null)
				{
					commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.AggregateFunction), Value = resultNode.Attributes["AggregateFunction"].Value});
				}

				// A missing Caption still produces a Value command carrying null, so the result
				// row always ends with a commit.
				var captionAttribute = resultNode.Attributes["Caption"];
				var captionValue = captionAttribute?.Value;
				commands.Add(new Value {ObjectName = "Results", FieldName = nameof(AcumaticaFieldAlias.Caption), Value = captionValue, Commit = true});
			}

			// Where conditions, group-bys and sortings are direct children of the design, not of a
			// table, and each kind is sorted by its own LineNbr.
			foreach (XmlNode whereNode in designNode.SelectNodes("GIWhere")
			                                         .OfType<XmlNode>()
			                                         .OrderBy(n => int.Parse(n.Attributes["LineNbr"].Value)))
			{
				commands.Add(new NewRow {ObjectName = "Wheres"});
				commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.IsActive), Value = whereNode.Attributes["IsActive"].Value});
				if (whereNode.Attributes["OpenBrackets"] != null)
				{
					commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.OpenBrackets), Value = whereNode.Attributes["OpenBrackets"].Value});
				}

				commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.DataFieldName), Value = whereNode.Attributes["DataFieldName"].Value});
				commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.Condition), Value = whereNode.Attributes["Condition"].Value});
				if (whereNode.Attributes["Value1"] != null)
				{
					// Value1 and Value2 are quoted the same way as field names, and each is sent
					// only when present.
					commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.Value1), Value = $"'{whereNode.Attributes["Value1"].Value}'"});
				}

				if (whereNode.Attributes["Value2"] != null)
				{
					commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.Value2), Value = $"'{whereNode.Attributes["Value2"].Value}'"});
				}

				if (whereNode.Attributes["CloseBrackets"] != null)
				{
					commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.CloseBrackets), Value = whereNode.Attributes["CloseBrackets"].Value});
				}

				commands.Add(new Value {ObjectName = "Wheres", FieldName = nameof(AcumaticaFilterCondition.Operation), Value = whereNode.Attributes["Operation"].Value, Commit = true});
			}

			foreach (XmlNode gIGroupByNode in designNode.SelectNodes("GIGroupBy")
			                                             .OfType<XmlNode>()
			                                             .OrderBy(n => int.Parse(n.Attributes["LineNbr"].Value)))
			{
				commands.Add(new NewRow {ObjectName = "GroupBy"});
				commands.Add(new Value {ObjectName = "GroupBy", FieldName = nameof(AcumaticaGroupBy.IsActive), Value = gIGroupByNode.Attributes["IsActive"].Value});
				commands.Add(new Value {ObjectName = "GroupBy", FieldName = nameof(AcumaticaGroupBy.DataFieldName), Value = gIGroupByNode.Attributes["DataFieldName"].Value, Commit = true});
			}

			foreach (XmlNode gISortNode in designNode.SelectNodes("GISort")
			                                          .OfType<XmlNode>()
			                                          .OrderBy(n => int.Parse(n.Attributes["LineNbr"].Value)))
			{
				commands.Add(new NewRow {ObjectName = "Sortings"});
				commands.Add(new Value {ObjectName = "Sortings", FieldName = nameof(AcumaticaDataFieldSorting.IsActive), Value = gISortNode.Attributes["IsActive"].Value});
				commands.Add(new Value {ObjectName = "Sortings", FieldName = nameof(AcumaticaDataFieldSorting.DataFieldName), Value = gISortNode.Attributes["DataFieldName"].Value});
				commands.Add(new Value {ObjectName = "Sortings", FieldName = nameof(AcumaticaDataFieldSorting.SortOrder), Value = gISortNode.Attributes["SortOrder"].Value, Commit = true});
			}

			// Save comes last, so the whole design is stored by this single submission.
			commands.Add(new Action {FieldName = "Save", ObjectName = "Designs"});

			try
			{
				await screen.SubmitAsync(GIScreenID, commands.ToArray());
			}
			finally
			{
				// The session is closed whether or not the submission succeeds.
				await screen.LogoutAsync();
			}
		}

		/// <summary>
		/// Reads a manifest resource of the executing assembly by its full name and parses it as
		/// XML.
		/// </summary>
		XmlDocument LoadXmlDocumentFromResource(string name)
		{
			var doc = new XmlDocument();
			using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
			{
				doc.Load(stream);
			}

			return doc;
		}

		/// <summary>
		/// A type is kept only if it declares AcumaticaEntityAttribute directly (inherited copies
		/// are ignored). It is dropped if it has TestOnlyEntityAttribute, including through
		/// inheritance.
		/// </summary>
		public IEnumerable<Type> GetAllEntityTypes() => GetLoadableTypes(Assembly.GetExecutingAssembly())
		                                                .Where(type => type.IsDefined(typeof(AcumaticaEntityAttribute), false) && !type.IsDefined(typeof(TestOnlyEntityAttribute), true));

		static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch(ReflectionTypeLoadException e) 
			{
				// When some types fail to load, the failed entries in e.Types are null, so only
				// the types that did load are returned.
				return e.Types.Where(t => t != null);
			}
		}
	}
}
