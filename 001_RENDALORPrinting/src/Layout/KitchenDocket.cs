/*
 * Kitchen docket layout and the dictionary that styles it. The constructor hands a
 * KitchenElementDictionary to DocketLayout, whose constructor calls Setup to build the element
 * tree and then styles every attributed element through DefineStyle. The dictionary answers per
 * attribute: which fields print double width, need a fixed width, are justified, bold or
 * underlined, and what prefix goes with them; anything unlisted gets the plain default.
 */
using System;
using RENDALOR.Printing.Core;

namespace RENDALOR.Printing.Layout
{
	public class KitchenDocketLayout : DocketLayout
	{
		public KitchenDocketLayout() : base(new KitchenElementDictionary(), LayoutType.Kitchen) { }

		/// <summary>
		/// Builds a top-level list in print order; named containers such as TABLE, TAKEAWAY, ITEMS
		/// and MODIFIERS carry PrintAttribute.None, so they stay unstyled while their children are
		/// styled. Names repeat across containers, and GetElement(string) returns the first match
		/// in this order: "Name" finds the TABLE child, "Qty" finds the ITEMS child.
		/// </summary>
		protected override void Setup()
		{
			// Clears again so a repeated call rebuilds the tree rather than appending to it.
			this.Elements.Clear();

			// numbers and location - double wide
			Elements.AddElement(PrintAttribute.SequenceNumber, "SEQUENCE");
			Elements.AddElement(PrintAttribute.Location, "LOCATION");
			Elements.AddElement(PrintAttribute.Station, "STATION");
			Elements.AddElement(PrintAttribute.Clerk, "CLERK");

			Elements.AddElement(PrintAttribute.DateTime, "DATETIME");

			var tableDetails = Elements.AddElement("TABLE");
			tableDetails.Elements.AddElement(PrintAttribute.TableNumber, "Number");
			tableDetails.Elements.AddElement(PrintAttribute.TableName, "Name");
			tableDetails.Elements.AddElement(PrintAttribute.General, "General");
			tableDetails.Elements.AddElement(PrintAttribute.Covers, "Covers");

			var takeAway = Elements.AddElement(PrintAttribute.None, "TAKEAWAY");
			
			takeAway.Elements.AddElement(PrintAttribute.TakeawayName, "Name");
			takeAway.Elements.AddElement(PrintAttribute.TakeawayAddress, "Address");
			takeAway.Elements.AddElement(PrintAttribute.TakeawaySuburb, "Suburb");
			takeAway.Elements.AddElement(PrintAttribute.TakeawayPhone, "Phone");
			takeAway.Elements.AddElement(PrintAttribute.TakeawayComment, "Comment");
			takeAway.Elements.AddElement(PrintAttribute.TakeawayMemberComment, "Member Comment");
			takeAway.Elements.AddElement(PrintAttribute.TakeawayTotal, "Grand Total");
			takeAway.Elements.AddElement(PrintAttribute.TakeAwayPickupTime, "Pickup Time");
			takeAway.Elements.AddElement(PrintAttribute.TakeAwayDeliveryTime, "Delivery Time");
			// TAKEAWAY ITEMS sits three levels deep, so GetElement(string) cannot reach its
			// Description, Qty or Price children; GetElement(PrintAttribute) searches every level
			// and can.
			var takeItems = takeAway.Elements.AddElement("TAKEAWAY ITEMS");
			takeItems.Elements.AddElement(PrintAttribute.TakeawayDescription, "Description");
			takeItems.Elements.AddElement(PrintAttribute.TakeawayQty, "Qty");
			takeItems.Elements.AddElement(PrintAttribute.TakeawayPrice, "Price");

			Elements.AddElement(PrintAttribute.MemberName, "MEMBER NAME");

			Elements.AddElement(PrintAttribute.OrderNumber, "ORDER NUMBER");
			Elements.AddElement(PrintAttribute.PriceLookupGroup, "GROUP NAME");
			Elements.AddElement(PrintAttribute.Course, "COURSE NAME");

			var items = Elements.AddElement("ITEMS");
			items.Elements.AddElement(PrintAttribute.ItemsQty, "Qty");
			items.Elements.AddElement(PrintAttribute.ItemsDescription, "Decription");
			items.Elements.AddElement(PrintAttribute.ItemsPosition, "Position");

			var modifiers = Elements.AddElement("MODIFIERS");
			modifiers.Elements.AddElement(PrintAttribute.ModifiersQty, "Qty");
			modifiers.Elements.AddElement(PrintAttribute.ModifiersDescription, "Decription");
			modifiers.Elements.AddElement(PrintAttribute.ModifiersPrice, "Position");

			var otherPrinters = Elements.AddElement("OTHER PRINTERS");
			otherPrinters.Elements.AddElement(PrintAttribute.OtherPrintersHeader, "Header");
			otherPrinters.Elements.AddElement(PrintAttribute.OtherPrintersItem, "Item");

			Elements.AddElement(PrintAttribute.TraningMode, "TRAINING MODE");
			Elements.AddElement(PrintAttribute.OtherItemsPrintedHeader, "PRINTED ITEMS HEADER");
		}
	}

	public class KitchenElementDictionary : IElementDictionary
	{
		/// <summary>
		/// Copies the answers for the element's attribute into its flags and style, then recurses
		/// so each child is styled by its own attribute.
		/// </summary>
		public void DefineStyle(PrintableElement element)
		{
			element.IsJustified = this.IsJustified(element.Attribute);
			element.RequiresWidth = this.RequiresWidth(element.Attribute);
			element.Style.IsDoubleHeight = this.IsDoubleHeight(element.Attribute);
			element.Style.IsDoubleWidth = this.IsDoubleWidth(element.Attribute);
			element.Style.IsUnderline = this.IsUnderline(element.Attribute);
			element.Style.Prefix = this.DefaultPrefix(element.Attribute);
			element.Style.Suffix = this.DefaultSuffix(element.Attribute);
			element.Style.TextAlignment = this.DefaultAlignment(element.Attribute);
			element.Style.IsBold = this.DefaultBold(element.Attribute);
			element.Style.UseAlternateColour = this.IsAlternateColour(element.Attribute);

			foreach (var item in element.Elements)
			{
				DefineStyle(item);
			}
		}

		public bool IsAlternateColour(PrintAttribute attribute)
		{
			return false;
		}

		public bool IsDoubleHeight(PrintAttribute attribute)
		{
			return false;
		}

		/// <summary>
		/// Ten attributes print double width, among them sequence, location, table and order
		/// numbers and the quantity and description of items and takeaway items; ItemsPosition and
		/// all modifier fields stay normal width.
		/// </summary>
		public bool IsDoubleWidth(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.Location:
				case PrintAttribute.TableNumber:
				case PrintAttribute.TakeawayQty:
				case PrintAttribute.TakeawayDescription:
				case PrintAttribute.TakeawayPrice:
				case PrintAttribute.OrderNumber:
				case PrintAttribute.OrderDescription:
				case PrintAttribute.ItemsQty:
				case PrintAttribute.ItemsDescription:
				case PrintAttribute.SequenceNumber:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Every attribute returning true here has a nonzero DefaultWidth below; all others get 0
		/// there.
		/// </summary>
		public bool RequiresWidth(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.TakeawayQty:
				case PrintAttribute.TakeawayDescription:
				case PrintAttribute.TakeawayPrice:
				case PrintAttribute.OrderNumber:
				case PrintAttribute.OrderDescription:
				case PrintAttribute.ItemsPosition:
				case PrintAttribute.ItemsQty:
				case PrintAttribute.ItemsDescription:
				case PrintAttribute.ModifiersQty:
				case PrintAttribute.ModifiersDescription:
				case PrintAttribute.ModifiersPrice:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Widths per field, 0 meaning none; an item row's quantity, description and position add
		/// up to 3 + 16 + 3 = 22, a modifier row's to 4 + 32 + 10 = 46, and a takeaway item row's
		/// to 2 + 16 + 7 = 25.
		/// </summary>
		public int DefaultWidth(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.TakeawayQty:
					return 2;
				case PrintAttribute.TakeawayDescription:
					return 16;
				case PrintAttribute.TakeawayPrice:
					return 7;
				case PrintAttribute.ItemsQty:
					return 3;
				case PrintAttribute.ItemsDescription:
					return 16;
				case PrintAttribute.ItemsPosition:
					return 3;
				case PrintAttribute.ModifiersQty:
					return 4;
				case PrintAttribute.ModifiersDescription:
					return 32;
				case PrintAttribute.ModifiersPrice:
					return 10;
				case PrintAttribute.OrderDescription:
					return 14;
				case PrintAttribute.OrderNumber:
					return 4;
				default:
					return 0;
			}
		}

		public string DefaultSuffix(PrintAttribute attribute)
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns each attribute's Prefix string with its trailing space; TakeawayName, MemberName
		/// and TableName share "Name: ", and unlisted attributes get an empty string.
		/// </summary>
		public string DefaultPrefix(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.Clerk:
					return "Clerk: ";
				case PrintAttribute.TakeawayName:
					return "Name: ";
				case PrintAttribute.TakeawayAddress:
					return "Address: ";
				case PrintAttribute.TakeawaySuburb:
					return "Suburb: ";
				case PrintAttribute.TakeawayPhone:
					return "Phone: ";
				case PrintAttribute.MemberName:
					return "Name: ";
				case PrintAttribute.TableName:
					return "Name: ";
				case PrintAttribute.Covers:
					return "Covers: ";
				case PrintAttribute.SequenceNumber:
					return "Sequence# ";
				case PrintAttribute.TakeAwayPickupTime:
					return "Pickup: ";
				case PrintAttribute.TakeAwayDeliveryTime:
					return "Delivery: ";
				case PrintAttribute.OtherPrintersItem:
					return " - ";
				case PrintAttribute.OtherPrintersHeader:
					return "Other items in order printed to:";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Justified fields are a subset of the width-bearing ones; TakeawayDescription,
		/// TakeawayPrice, ModifiersPrice and the order fields take a width without being justified.
		/// </summary>
		public bool IsJustified(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.TakeawayQty:
				case PrintAttribute.ItemsPosition:
				case PrintAttribute.ItemsQty:
				case PrintAttribute.ItemsDescription:
				case PrintAttribute.ModifiersQty:
				case PrintAttribute.ModifiersDescription:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Alignment does not vary by attribute: every kitchen field is left aligned.
		/// </summary>
		public TextAlignment DefaultAlignment(PrintAttribute attribute)
		{
			return TextAlignment.Left;
		}

		/// <summary>
		/// Only the price lookup group line is underlined.
		/// </summary>
		public bool IsUnderline(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.PriceLookupGroup:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Bold covers the training-mode line, the printed-items header and the pickup and delivery
		/// times.
		/// </summary>
		public bool DefaultBold(PrintAttribute attribute)
		{
			switch (attribute)
			{
				case PrintAttribute.TraningMode:
				case PrintAttribute.OtherItemsPrintedHeader:
				case PrintAttribute.TakeAwayPickupTime:
				case PrintAttribute.TakeAwayDeliveryTime:
					return true;
				default:
					return false;
			}
		}
	}
}
