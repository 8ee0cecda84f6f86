/*
 * Reads contacts from the Table that BaseStore supplies, either with LINQ queries on Table or with
 * hand-built OData query strings passed to Table.ReadAsync. Every public method first awaits
 * InitializeStore, so the table is ready before any query runs. Lists are ordered by last name and
 * paged 50 at a time: a first-page method takes 50 rows and its "Next" counterpart skips the
 * number of rows the caller already holds. The two filter methods build the same $filter text from
 * a list of filter categories, joining categories with "and", and turn the raw JSON reply into
 * JObjectManualQuery. Several methods return null instead of throwing when the query fails or the
 * input is empty.
 */
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using ZENRERO.DataModels;
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using ZENRERO.Services;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace ZENRERO.DataStore.Implementation.Stores
{
	/// <summary>
	/// Contact queries layered on BaseStore&lt;Contact&gt;; every LINQ query here also calls
	/// IncludeTotalCount, so the result can carry the total number of matches alongside the page it
	/// returns.
	/// </summary>
	public class ContactStore : BaseStore<Contact>, IContactStore
	{
		public override string Identifier { get => "Contact"; }

		/// <summary>
		/// Returns contacts that have their own non-zero coordinates, or null if anything throws.
		/// </summary>
		public async Task<IEnumerable<Contact>> GetValidContactsWithLocation()
		{
			try
			{
				await InitializeStore().ConfigureAwait(false);
				// Since && binds tighter than ||, this fetches a contact when either its own pair
				// or its company pair is fully set (non-null and non-zero).
				var allData = await Table.Where(x =>
					x.Latitude != 0 && x.Latitude != null && x.Longitude != 0 && x.Longitude != null ||
					x.CompanyLatitude != 0 && x.CompanyLatitude != null && x.CompanyLongitude != 0 && x.CompanyLongitude != null
				).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);

				// The in-memory pass keeps only contacts whose own Latitude and Longitude are set.
				// A contact with only company coordinates is fetched above but dropped here, so
				// the result holds just the first kind.
				return allData.Where(arg => arg.Latitude != 0 && arg.Longitude != 0
					&& arg.Latitude != null && arg.Longitude != null);
			}
			catch (Exception)
			{

			}

			// Reached only after the catch above, so a failed query gives the caller null rather
			// than an empty sequence.
			return null;
		}

		/// <summary>
		/// Case-insensitive search on first or last name; returns null for a blank query or on any
		/// exception.
		/// </summary>
		public async Task<IEnumerable<Contact>> SearchContact(string query)
		{
			try
			{
				await InitializeStore().ConfigureAwait(false);
				// An empty or whitespace-only query skips the table and falls through to the null
				// return below.
				if(!string.IsNullOrWhiteSpace(query))
				{
					// Both sides are lowercased, so a query "DUP" matches a last name "Dupont" by
					// substring, as does "ean" for a first name "Jean".
					return await Table.Where(x =>
						x.Firstname.ToLower().Contains(query.ToLower()) ||
						x.Lastname.ToLower().Contains(query.ToLower())
					).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
				}
			}
			catch (Exception)
			{

			}

			return null;
		}

		/// <summary>
		/// First page of a company's contacts: at most 50, ordered by last name; a blank companyId
		/// or any exception yields null.
		/// </summary>
		public async Task<IEnumerable<Contact>> GetItemsByCompanyId(string companyId)
		{
			try
			{
				await InitializeStore().ConfigureAwait(false);
				if (!string.IsNullOrWhiteSpace(companyId))
				{
					// Keep this ordering and page size matched with GetNextItemsByCompanyId, or
					// the pages it skips through will overlap or leave gaps.
					return await Table.Where(x => x.CompanyId == companyId).OrderBy(x => x.Lastname).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
				}

			}
			catch (Exception)
			{

			}

			return null;
		}

		/// <summary>
		/// Next page for the same company: with currentitemCount = 50 it skips rows 1–50 and
		/// returns rows 51–100 in last-name order.
		/// </summary>
		public async Task<IEnumerable<Contact>> GetNextItemsByCompanyId(int currentitemCount, string companyId)
		{
			try
			{
				await InitializeStore().ConfigureAwait(false);
				if (!string.IsNullOrWhiteSpace(companyId))
				{
					return await Table.Where(x => x.CompanyId == companyId).OrderBy(x => x.Lastname).Skip(currentitemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
				}

			}
			catch (Exception)
			{

			}

			return null;
		}

		/// <summary>
		/// Returns contacts ordered by last name, either all of them or only the first 50. Unlike
		/// the search methods, exceptions from initialization, the pull or the query reach the
		/// caller.
		/// </summary>
		public override async Task<IEnumerable<Contact>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false)
		{
			await InitializeStore().ConfigureAwait(false);
			// PullLatestAsync is awaited to completion before the local query below runs, so the
			// read comes after the pull.
			if (forceRefresh)
			{
				await PullLatestAsync(false).ConfigureAwait(false);
			}

			// AllItems drops the 50-row limit and returns every contact.
			if (AllItems)
			{
				return await Table.OrderBy(x => x.Lastname).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);

			}


			// The default first page; GetNextItemsAsync continues from here using the count the
			// caller already holds.
			return await Table.OrderBy(x => x.Lastname).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Next page of the unfiltered list: skips currentitemCount rows and takes 50, e.g. 100
		/// gives rows 101–150.
		/// </summary>
		public override async Task<IEnumerable<Contact>> GetNextItemsAsync(int currentitemCount)
		{
			// Initialization sits outside the try, so a failure there propagates; only a failure
			// of the query itself returns null.
			await InitializeStore().ConfigureAwait(false);

			try
			{
				return await Table.OrderBy(x => x.Lastname).Skip(currentitemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
			}
			catch (Exception)
			{

				return null;
			}


		}

		/// <summary>
		/// Builds an OData $filter string from the selected filter categories and runs it through
		/// Table.ReadAsync. The reply is read as JObjectManualQuery; Force removes the 50-row
		/// limit, and a null Filters list returns null.
		/// </summary>
		public async Task<JObjectManualQuery> GetItemsWithFiltersAsync(List<FilterCategoryModel> Filters, bool Force = false)
		{
			await InitializeStore().ConfigureAwait(false);
			// A null list skips the query entirely and ends at the null return at the bottom.
			if (Filters != null)
			{
				// The string opens with an outer "(" that the suffix at the end closes. For
				// example, a SearchName "ab" followed by a Poids "x" gives "$filter=
				// (((substringof('ab', lastname) eq true)or (substringof('ab', firstname) eq
				// true))) and ((weight eq 'x'))
				// )&$orderby=lastname&$top=50&$inlinecount=allpages".
				string query = "$filter= (";
				foreach (var category in Filters)
				{
					// Categories are matched by their exact CategoryName text; any other name
					// reaches default and adds nothing to the query.
					switch (category.CategoryName)
					{
						// Each category opens its own group: the first category in the list opens
						// with "(", any later one with " and (", so every category must hold. The
						// test is reference equality against Filters.First().
						case "SearchName":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							// Each selected entry is one search term that must occur in the last
							// name or the first name, and terms are joined with "and". With "jean"
							// and "dup", a contact must contain both, each in either field.
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								// The processed text is written back into the caller's filter
								// entry, so the same model passed again already holds the replaced
								// value.
								category.SelectedFilters[i].PropertyName = category.SelectedFilters[i].PropertyName.ReplaceSpecialCharacters();

								if (i == 0)
								{
									query += "((substringof('" + category.SelectedFilters[i].PropertyName + "', lastname) eq true)";
									query += "or (substringof('" + category.SelectedFilters[i].PropertyName + "', firstname) eq true))";
								}
								else
								{
									query += " and ((substringof('" + category.SelectedFilters[i].PropertyName + "', lastname) eq true)";
									query += " or (substringof('" + category.SelectedFilters[i].PropertyName + "', firstname) eq true))";
								}
							}
							query += ")";
							break;
						// Status values are lowercased and compared for equality with the
						// qualification column, and the values are joined with "or".
						case "Statut":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								// "Tous" expands to the four ContactQualification names, so it
								// matches any of those statuses.
								if (category.SelectedFilters[i].PropertyName != "Tous")
								{
									if (i == 0)
									{
										query += "(qualification eq '" + category.SelectedFilters[i].PropertyName.ToLower() + "')";
									}
									else
									{
										query += " or (qualification eq '" + category.SelectedFilters[i].PropertyName.ToLower() + "')";
									}
								}
								else
								{
									// After an earlier selection the group is joined with " or ".
									query += (i == 0 ? "" : " or ") + "(qualification eq '" + ContactQualification.lead.ToString() + "') or ";
									query += "(qualification eq '" + ContactQualification.prospect.ToString() + "') or ";
									query += "(qualification eq '" + ContactQualification.client.ToString() + "') or ";
									query += "(qualification eq '" + ContactQualification.autres.ToString() + "') ";
								}
							}
							query += ") ";
							break;
						// Check-in colours compare lastCheckinAt with windows measured in days
						// back from now. Each qualification has its own first and second duration,
						// and all of them stay 0 when no account is found.
						case "Check In":
							int FirstCheckinLeadDuration = 0;
							int SecondCheckinLeadDuration = 0;
							int FirstCheckinProspectDuration = 0;
							int SecondCheckinProspectDuration = 0;
							int FirstCheckinClientDuration = 0;
							int SecondCheckinClientDuration = 0;
							int FirstCheckinOtherDuration = 0;
							int SecondCheckinOtherDuration = 0;

							// The durations come from the first account returned by a new
							// StoreManagerGen's AccountStore, and this lookup is repeated each
							// time a "Check In" category is met.
							var accounts = await new StoreManagerGen().AccountStore.GetItemsAsync();
							if (accounts != null && accounts.Any())
							{
								FirstCheckinLeadDuration = accounts.First().FirstCheckinLeadDuration;
								SecondCheckinLeadDuration = accounts.First().SecondCheckinLeadDuration;

								FirstCheckinProspectDuration = accounts.First().FirstCheckinProspectDuration;
								SecondCheckinProspectDuration = accounts.First().SecondCheckinProspectDuration;

								FirstCheckinClientDuration = accounts.First().FirstCheckinClientDuration;
								SecondCheckinClientDuration = accounts.First().SecondCheckinClientDuration;

								FirstCheckinOtherDuration = accounts.First().FirstCheckinOtherDuration;
								SecondCheckinOtherDuration = accounts.First().SecondCheckinOtherDuration;
							}

							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							// Selected colours are joined with "or"; the first one is appended
							// without the leading " or ".
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									switch (category.SelectedFilters[i].PropertyName)
									{
										// Noir: check-in allowed but lastCheckinAt is null, i.e.
										// never checked in.
										case "Noir":
											query += " (allowCheckin eq 1 and lastCheckinAt eq null)";
											break;
										// Vert: last check-in before now and after now minus the
										// first duration for that qualification. With a lead first
										// duration of 30, a lead checked in 10 days ago matches;
										// one checked in 40 days ago does not.
										case "Vert":
											// The timestamps are written in the invariant ISO form
											// ("s") that OData datetime literals take, whatever the
											// device's culture. They come from separate DateTime.UtcNow
											// calls while the string is built, so adjacent
											// boundaries can differ by a few ticks.
											query += " (allowCheckin eq 1 and lastCheckinAt ne null and lastCheckinAt lt datetime'" + DateTime.UtcNow.ToString("s") + "' and ( (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and qualification eq 'client')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										// Orange: last check-in between now minus (first + second)
										// and now minus first. With lead durations 30 and 15, a
										// check-in 40 days ago matches and one 50 days ago does
										// not; both bounds are strict.
										case "Orange":
											query += " (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s") + "' and qualification eq 'client')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										// Rouge: last check-in at or before now minus (first +
										// second), e.g. 45 days or more ago for lead durations 30
										// and 15. With all durations 0, every dated check-in up to
										// now lands here and the Vert and Orange windows are
										// empty.
										case "Rouge":
											query += " (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s")+ "' and qualification eq 'client')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s")+ "' and qualification eq 'autres') ))";
											break;
										// Tous keeps only contacts that allow check-in. It is
										// matched only as the first selected entry; in later
										// positions it falls to the default case below.
										case "Tous":
											query += " (allowCheckin eq 1)";
											break;
										// An unknown colour name adds nothing to the group.
										default:
											break;
									}
								}
								else
								{
									// Later colours use the same conditions as above, each
									// prefixed with " or ".
									switch (category.SelectedFilters[i].PropertyName)
									{
										case "Noir":
											query += " or (allowCheckin eq 1 and lastCheckinAt eq null)";
											break;
										case "Vert":
											query += " or (allowCheckin eq 1 and lastCheckinAt ne null and lastCheckinAt lt datetime'" + DateTime.UtcNow.ToString("s") + "' and ( (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and qualification eq 'client')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										case "Orange":
											query += " or (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s")+ "' and qualification eq 'lead')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s")+ "' and qualification eq 'prospect')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s")+ "' and qualification eq 'client')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s")+ "' and qualification eq 'autres') ))";
											break;
										case "Rouge":
											query += " or (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s")+ "' and qualification eq 'client')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s")+ "' and qualification eq 'autres') ))";
											break;
										default:
											break;
									}
								}

							}
							query += ") ";
							break;
						// Weight is compared for equality with the selected entry's PropertyName
						// text, and the values are joined with "or".
						case "Poids":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							// Entries after the first start with "or" directly after the closing
							// parenthesis, which still leaves a valid expression.
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(weight eq '" + category.SelectedFilters[i].PropertyName + "')";
								}
								else
								{
									query += "or (weight eq '" + category.SelectedFilters[i].PropertyName + "')";
								}
							}
							query += ") ";
							break;
						// Tags match by the selected entry's Id occurring anywhere inside the
						// contact's tags text, and the entries are joined with "or".
						case "Tags":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(substringof('" + category.SelectedFilters[i].Id + "', tags) eq true)";
								}
								else
								{
									query += " or (substringof('" + category.SelectedFilters[i].Id + "', tags) eq true)";
								}
							}
							query += ")";
							break;
						// Only the first selected entry is used, so at least one entry must be
						// present. Its text is matched as a substring of either the contact's
						// zipCode or companyZipCode.
						case "Code Postal":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							// Doubling each single quote keeps the value inside the OData string
							// literal, e.g. O'x becomes O''x. A null PropertyName stays null and
							// is concatenated as empty text.
							query += "(substringof('" + category.SelectedFilters[0].PropertyName?.Replace("'", "''") + "', zipCode) eq true) or";
							query += "(substringof('" + category.SelectedFilters[0].PropertyName?.Replace("'", "''") + "', companyZipCode) eq true)";
							query += ") ";
							break;
						// Collection source, sales team and follower filters each compare the
						// matching Id column for equality with the entries' Id, joined with "or".
						case "Source de Collecte":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(collectSourceId eq '" + category.SelectedFilters[i].Id + "')";
								}
								else
								{
									query += "or (collectSourceId eq '" + category.SelectedFilters[i].Id + "')";
								}
							}
							query += ")";
							break;
						// Same pattern as the collection source filter above, applied to
						// salesTeamId.
						case "Equipe de vente":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(salesTeamId eq '" + category.SelectedFilters[i].Id + "')";
								}
								else
								{
									query += "or (salesTeamId eq '" + category.SelectedFilters[i].Id + "')";
								}
							}
							query += ")";
							break;
						// Same pattern again, applied to userId.
						case "Suivi par":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(userId eq '" + category.SelectedFilters[i].Id + "')";
								}
								else
								{
									query += "or (userId eq '" + category.SelectedFilters[i].Id + "')";
								}
							}
							query += ")";
							break;
						default:
							break;
					}

				}

				// Force closes the outer group and orders by last name with no $top, so every
				// match is returned; $inlinecount=allpages asks for the total count with the rows.
				if (Force)
				{
					query += ")&$orderby=lastname&$inlinecount=allpages";
				}
				else
				{
					// Without Force, only the first 50 matches are returned;
					// GetNextItemsWithFiltersAsync pages on from there using $skip.
					query += ")&$orderby=lastname&$top=50&$inlinecount=allpages";
				}

				// The raw query text goes straight to ReadAsync, and the JSON token it returns is
				// deserialized by Newtonsoft into JObjectManualQuery.
				var result = await Table.ReadAsync(query);
				return result.ToObject<JObjectManualQuery>();
			}

			// Only reached when Filters is null.
			return null;
		}

		/// <summary>
		/// Next page for the same filters: builds the same $filter text as GetItemsWithFiltersAsync
		/// and adds $skip, so both builders must stay identical or pages will not line up.
		/// </summary>
		public async Task<JObjectManualQuery> GetNextItemsWithFiltersAsync(int currentitemCount, List<FilterCategoryModel> Filters)
		{
			await InitializeStore().ConfigureAwait(false);
			if (Filters != null)
			{
				// The outer "(" is closed by the suffix at the end, exactly as in the first-page
				// builder.
				string query = "$filter= (";
				foreach (var category in Filters)
				{
					switch (category.CategoryName)
					{
						// SearchName, Statut and the other categories below follow the same rules
						// as in GetItemsWithFiltersAsync: "and" between categories, and the
						// per-category joins shown there.
						case "SearchName":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								// This again writes the processed term back into the caller's
								// entry, as the first-page builder does.
								category.SelectedFilters[i].PropertyName = category.SelectedFilters[i].PropertyName.ReplaceSpecialCharacters();

								if (i == 0)
								{
									query += "((substringof('" + category.SelectedFilters[i].PropertyName + "', lastname) eq true)";
									query += "or (substringof('" + category.SelectedFilters[i].PropertyName + "', firstname) eq true))";
								}
								else
								{
									query += " and ((substringof('" + category.SelectedFilters[i].PropertyName + "', lastname) eq true)";
									query += " or (substringof('" + category.SelectedFilters[i].PropertyName + "', firstname) eq true))";
								}
							}
							query += ")";
							break;
						case "Statut":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (category.SelectedFilters[i].PropertyName != "Tous")
								{
									if (i == 0)
									{
										query += "(qualification eq '" + category.SelectedFilters[i].PropertyName.ToLower() + "')";
									}
									else
									{
										query += " or (qualification eq '" + category.SelectedFilters[i].PropertyName.ToLower() + "')";
									}
								}
								else
								{
									query += (i == 0 ? "" : " or ") + "(qualification eq '" + ContactQualification.lead.ToString() + "') or ";
									query += "(qualification eq '" + ContactQualification.prospect.ToString() + "') or ";
									query += "(qualification eq '" + ContactQualification.client.ToString() + "') or ";
									query += "(qualification eq '" + ContactQualification.autres.ToString() + "') ";
								}
							}
							query += ") ";
							break;
						// Same colour windows as in the first-page builder, with durations in days
						// that default to 0 when there is no account.
						case "Check In":
							int FirstCheckinLeadDuration = 0;
							int SecondCheckinLeadDuration = 0;
							int FirstCheckinProspectDuration = 0;
							int SecondCheckinProspectDuration = 0;
							int FirstCheckinClientDuration = 0;
							int SecondCheckinClientDuration = 0;
							int FirstCheckinOtherDuration = 0;
							int SecondCheckinOtherDuration = 0;

							// The account durations are read again here, so a page fetched later
							// uses whatever values the first account holds at that moment.
							var accounts = await new StoreManagerGen().AccountStore.GetItemsAsync();
							if (accounts != null && accounts.Any())
							{
								FirstCheckinLeadDuration = accounts.First().FirstCheckinLeadDuration;
								SecondCheckinLeadDuration = accounts.First().SecondCheckinLeadDuration;

								FirstCheckinProspectDuration = accounts.First().FirstCheckinProspectDuration;
								SecondCheckinProspectDuration = accounts.First().SecondCheckinProspectDuration;

								FirstCheckinClientDuration = accounts.First().FirstCheckinClientDuration;
								SecondCheckinClientDuration = accounts.First().SecondCheckinClientDuration;

								FirstCheckinOtherDuration = accounts.First().FirstCheckinOtherDuration;
								SecondCheckinOtherDuration = accounts.First().SecondCheckinOtherDuration;
							}

							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							// Colours are joined with "or", and "Tous" counts only as the first
							// entry, just as in the first-page builder.
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									switch (category.SelectedFilters[i].PropertyName)
									{
										case "Noir":
											query += " (allowCheckin eq 1 and lastCheckinAt eq null)";
											break;
										case "Vert":
											query += " (allowCheckin eq 1 and lastCheckinAt ne null and lastCheckinAt lt datetime'" + DateTime.UtcNow.ToString("s") + "' and ( (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and qualification eq 'client')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										case "Orange":
											query += " (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s") + "' and qualification eq 'client')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										case "Rouge":
											query += " (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s") + "' and qualification eq 'client')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										case "Tous":
											query += " (allowCheckin eq 1)";
											break;
										default:
											break;
									}
								}
								else
								{
									switch (category.SelectedFilters[i].PropertyName)
									{
										case "Noir":
											query += " or (allowCheckin eq 1 and lastCheckinAt eq null)";
											break;
										case "Vert":
											query += " or (allowCheckin eq 1 and lastCheckinAt ne null and lastCheckinAt lt datetime'" + DateTime.UtcNow.ToString("s") + "' and ( (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and qualification eq 'client')" +
												"or (lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										case "Orange":
											query += " or (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinLeadDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinProspectDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinClientDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s") + "' and qualification eq 'client')" +
												" or (lastCheckinAt lt datetime'" + DateTime.UtcNow.AddDays(-FirstCheckinOtherDuration).ToString("s") + "' and lastCheckinAt gt datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										case "Rouge":
											query += " or (allowCheckin eq 1 and lastCheckinAt ne null and ( (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinLeadDuration + SecondCheckinLeadDuration)).ToString("s") + "' and qualification eq 'lead')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinProspectDuration + SecondCheckinProspectDuration)).ToString("s") + "' and qualification eq 'prospect')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinClientDuration + SecondCheckinClientDuration)).ToString("s") + "' and qualification eq 'client')" +
												"or (lastCheckinAt le datetime'" + DateTime.UtcNow.AddDays(-(FirstCheckinOtherDuration + SecondCheckinOtherDuration)).ToString("s") + "' and qualification eq 'autres') ))";
											break;
										default:
											break;
									}
								}

							}
							query += ") ";
							break;
						case "Poids":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(weight eq '" + category.SelectedFilters[i].PropertyName + "')";
								}
								else
								{
									query += "or (weight eq '" + category.SelectedFilters[i].PropertyName + "')";
								}
							}
							query += ") ";
							break;
						case "Tags":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(substringof('" + category.SelectedFilters[i].Id + "', tags) eq true)";
								}
								else
								{
									query += " or (substringof('" + category.SelectedFilters[i].Id + "', tags) eq true)";
								}
							}
							query += ")";
							break;
						// Only the first selected postal code is used here too, with its single
						// quotes doubled.
						case "Code Postal":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							query += "(substringof('" + category.SelectedFilters[0].PropertyName?.Replace("'", "''") + "', zipCode) eq true) or";
							query += "(substringof('" + category.SelectedFilters[0].PropertyName?.Replace("'", "''") + "', companyZipCode) eq true)";
							query += ") ";
							break;
						case "Source de Collecte":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(collectSourceId eq '" + category.SelectedFilters[i].Id + "')";
								}
								else
								{
									query += "or (collectSourceId eq '" + category.SelectedFilters[i].Id + "')";
								}
							}
							query += ")";
							break;
						case "Equipe de vente":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(salesTeamId eq '" + category.SelectedFilters[i].Id + "')";
								}
								else
								{
									query += "or (salesTeamId eq '" + category.SelectedFilters[i].Id + "')";
								}
							}
							query += ")";
							break;
						case "Suivi par":
							if (category != Filters.First())
							{
								query += " and (";
							}
							else
							{
								query += "(";
							}
							for (int i = 0; i < category.SelectedFilters.Count(); i++)
							{
								if (i == 0)
								{
									query += "(userId eq '" + category.SelectedFilters[i].Id + "')";
								}
								else
								{
									query += "or (userId eq '" + category.SelectedFilters[i].Id + "')";
								}
							}
							query += ")";
							break;
						default:
							break;
					}

				}

				// With currentitemCount = 50 this requests rows 51–100 of the last-name ordering;
				// there is no Force option, so every page is capped at 50.
				query += ")&$orderby=lastname&$skip=" + currentitemCount + "&$top=50&$inlinecount=allpages";

				// The reply is converted exactly as in the first-page method, so both calls return
				// the same JObjectManualQuery shape.
				var result = await Table.ReadAsync(query);
				return result.ToObject<JObjectManualQuery>();
			}

			// Only reached when Filters is null.
			return null;
		}
	}
}
