/*
 * Nested holder types for the sales manager form copy columns out of DataRow query results into
 * typed properties. Each item type takes its key once in the constructor and sets every other
 * field through Update, so an existing item can be refreshed from a newer row of the same query.
 * ClientData also fills a list row's display columns and picks a text color from proposal counts.
 * The delegate types give signatures for client list, note conversion, search status and item
 * update methods, and the small enums name client sources, note sources and search combining
 * operators.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

using VisioForge.Libs.ZXing;

using Syncfusion.WinForms.PdfViewer;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Parsing;

using Ionic.Zip;

using HQ;

namespace HQ.Sales
{
	public partial class SalesManager : Form
	{
		/// <summary>
		/// Task row holder; the key is fixed at construction, while Update reassigns the title,
		/// note, due date and status.
		/// </summary>
		private class TaskItem
		{
			public PrimaryKey TaskItemKey { get; set; }
			public string Title { get; set; }
			public string LastNote { get; set; }
			public DateTime? DueDate { get; set; }
			public SalesSupport.ETaskStatus Status { get; set; }

			public TaskItem( DataRow inRow, string inLastNote )
			{
				TaskItemKey = new PrimaryKey( inRow, PrimaryKey.EOwner.eUnknown );
				Update( inRow, inLastNote );
			}

			public void Update( DataRow inRow, string inLastNote )
			{
				Title = inRow["Title"] as string;
				LastNote = inLastNote;
				// A null DueDate column leaves any earlier DueDate unchanged instead of clearing
				// it.
				if ( !inRow.IsNull( "DueDate" ) )
				{
					DueDate = (DateTime)inRow["DueDate"];
				}
				// The column arrives as a boxed byte, and unboxing must match that exact type, so
				// it is cast to byte before the int-based enum.
				Status = (SalesSupport.ETaskStatus)(byte)inRow["Status"];
			}
		}

		private class HotListItem
		{
			public PrimaryKey HotListItemKey { get; set; }
			public string Title { get; set; }
			public string LastNote { get; set; }
			public PrimaryKey OwnerKey { get; set; }
			public PrimaryKey.EOwner Owner { get; set; }
			public DateTime DateAdded { get; set; }

			public HotListItem( DataRow inRow, string inLastNote )
			{
				HotListItemKey = new PrimaryKey( inRow, PrimaryKey.EOwner.eUnknown );
				Update( inRow, inLastNote );
			}

			public void Update( DataRow inRow, string inLastNote )
			{
				Title = inRow["Title"] as string;
				LastNote = inLastNote;
				DateAdded = (DateTime)inRow["DateAdded"];
				// Unboxing to int requires the Owner column to hold an int; any other numeric type
				// throws InvalidCastException.
				Owner = (PrimaryKey.EOwner)(int)inRow["Owner"];
				// As with DueDate above, a null OwnerKey column keeps the previous key.
				if ( !inRow.IsNull( "OwnerKey" ) )
				{
					OwnerKey = new PrimaryKey( inRow, "OwnerKey", PrimaryKey.EOwner.eUnknown );
				}
			}
		}

		private class ProposalInfo
		{
			public PrimaryKey ProposalKey { get; set; }
			public PrimaryKey MasterKey { get; set; }
			public PrimaryKey OwnerKey { get; set; }
			public string OwnerName { get; set; }
			public string Title { get; set; }
			public Proposal.EStatus Status { get; set; }
			public PrimaryKey ClientKey { get; set; }
			public string ClientName { get; set; }
			public string LastNote { get; set; }
			public DateTime DueDate { get; set; }
			public DateTime ExpDate { get; set; }
			public DateTime StartDate { get; set; }
			public DateTime EndDate { get; set; }

			public ProposalInfo( DataRow inRow, string inLastNote )
			{
				ProposalKey = new PrimaryKey( inRow, PrimaryKey.EOwner.eUnknown );
				Update( inRow, inLastNote );
			}

			public void Update( DataRow inRow, string inLastNote )
			{
				// A null FK_Proposals column leaves MasterKey as it was, unset for a new item.
				if ( !inRow.IsNull( "FK_Proposals" ) )
				{
					MasterKey = new PrimaryKey( inRow, "FK_Proposals", PrimaryKey.EOwner.eUnknown );
				}
				OwnerKey = new PrimaryKey( inRow, "SalesRep", PrimaryKey.EOwner.eUnknown );
				OwnerName = inRow["FullName"] as string;
				Title = inRow["Title"] as string;
				Status = (Proposal.EStatus)(byte)inRow["Status"];
				// These dates are cast without null checks, so each of these columns must be
				// non-null or the cast throws.
				DueDate = (DateTime)inRow["DueDate"];
				ExpDate = (DateTime)inRow["Expiration"];
				StartDate = (DateTime)inRow["StartDate"];
				EndDate = (DateTime)inRow["EndDate"];
				ClientKey = new PrimaryKey( inRow, "ClientKey", PrimaryKey.EOwner.eUnknown );
				ClientName = inRow["ClientName"] as string;
				LastNote = inLastNote;
			}
		}

		private class ClientData : PKListItem
		{
			public string ClientName { get; private set; }
			public string SearchName { get; private set; }
			public string Status { get; private set; }
			public string Division { get; private set; }
			public int PropCount { get; private set; }
			public int TotalPropCount { get; private set; }

			public ClientData( DataRow inRow ) : base( inRow )
			{
				UpdateItems( inRow );
			}

			public void UpdateItems( DataRow inRow )
			{
				ClientName = inRow["Name"] as string;
				// The lowercase copy presumably serves case-insensitive matching, and it requires
				// Name to be non-null, since ToLower on null throws.
				SearchName = ClientName.ToLower();
				// Status and both counts arrive boxed as long, so each is unboxed as long and then
				// narrowed to int.
				Status = Client.Status( (Client.EStatus)(int)(long)inRow["Status"] );
				Division = inRow["DivName"] as string;
				PropCount = (int)(long)inRow["PropCount"];
				TotalPropCount = (int)(long)inRow["TotalPropCount"];
				UpdateItems();
			}

			/// <summary>
			/// Color rule: green when PropCount is above zero, otherwise OrangeRed when
			/// TotalPropCount is above zero, otherwise ForeColor is left alone; for example, counts
			/// 0 and 3 give OrangeRed.
			/// </summary>
			public override void UpdateItems()
			{
				string[] items = new string[] { ClientName, Status, Division };
				SetItems( items );
				if ( PropCount > 0 )
				{
					ForeColor = Color.Green;
					// Returning here keeps the later OrangeRed check from replacing green.
					return;
				}
				if ( TotalPropCount > 0 )
				{
					ForeColor = Color.OrangeRed;
				}
			}
		}

		public class SearchResult
		{
			public bool Removed { get; set; }
			public bool HasDetails { get; set; }
			public PrimaryKey ClientKey { get; set; }
			public string ClientName { get; set; }
			public Client.EStatus ClientStatus { get; set; }
			public PrimaryKey ContactKey { get; set; }
			public string ContactName { get; set; }
		}

		/// <summary>
		/// Pairs the criteria of one search with the results it produced.
		/// </summary>
		private class SearchSet
		{
			public SearchCriteria Criteria { get; set; }
			public List<SearchResult> Results { get; set; }
		}

		private delegate void AddAllClientsToListDelegate( List<ClientData> inClients );
		private delegate void ClearClientListDelegate();
		private delegate string ConvertNoteDelegate( string inRTF );
		private delegate void CreateDisplayItemsDelegate( List<PKListItem<SearchResult>> lvis );

		private enum EClientNoteSource
		{
			eClient		= 0,
			eContact	= 1
		}

		private enum EClientSource
		{
			eAssignedClients	= 0,
			eAllClients			= 1
		}

		private enum ESearchAggregateOp
		{
			eAnd	= 0,
			eOr		= 1
		}

		private delegate void LoadClientListDelegate( DataTable dt );
		private delegate void SetSearchStatusDelegate( string inMsg );
		private delegate void UpdateHotListDelegate( HotListItem pi, bool inNewItem );
		private delegate void UpdateProposalDelegate( ProposalInfo pi, bool inNewItem, bool inRemoveItem );
		private delegate void UpdateTaskDelegate( TaskItem pi, bool inNewItem );
	}
}
