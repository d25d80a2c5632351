/*
 * Declares, as embedded COM interop types, the part of the host's object model the add-in uses:
 * enums passed as plain integers, delegates for host events, and interfaces all reached from
 * Application. Control runs down from Application. AllDocuments or ActiveDocument give a Document,
 * whose Selection and topics expose text, notes, properties, attributes and layout. Ribbon,
 * Commands and BusinessTypes let the add-in add tabs, groups and buttons bound to Commands, and
 * register business types whose events report topics. Edits are grouped by getting a Transaction
 * from NewTransaction, attaching Execute, then calling Start. Each type carries a TypeIdentifier
 * so it counts as the same type as one with the same scope and name in another assembly.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Elnerex.MindManager.Interop
{
	// Enums
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmConnectionState")]
	public enum MmConnectionState
	{
		/// <summary>
		/// Numbering starts at 0, so default(MmConnectionState) is Offline. The host sends these as
		/// integers, so each member's number must stay as declared.
		/// </summary>
		mmConnectionStateOffline = 0,
		mmConnectionStateSigningIn = 1,
		mmConnectionStateConnecting = 2,
		mmConnectionStateConnected = 3,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmCustomPropertyFormatType")]
	public enum MmCustomPropertyFormatType
	{
		/// <summary>
		/// Zero-based, so default(MmCustomPropertyFormatType) is Text. A value of 15 or more names
		/// no member but still converts without error.
		/// </summary>
		mmCustomPropertyFormatTypeText = 0,
		mmCustomPropertyFormatTypeColor = 1,
		mmCustomPropertyFormatTypeDate = 2,
		mmCustomPropertyFormatTypeTime = 3,
		mmCustomPropertyFormatTypeDateAndTime = 4,
		mmCustomPropertyFormatTypeMaskedField = 5,
		mmCustomPropertyFormatTypeMultiLineText = 6,
		mmCustomPropertyFormatTypeBoolean = 7,
		mmCustomPropertyFormatTypeInteger = 8,
		mmCustomPropertyFormatTypeCurrency = 9,
		mmCustomPropertyFormatTypePercentage = 10,
		mmCustomPropertyFormatTypeFileOrFolderLink = 11,
		mmCustomPropertyFormatTypeList = 12,
		mmCustomPropertyFormatTypeReal = 13,
		mmCustomPropertyFormatTypeCustom = 14,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmDataContainerType")]
	public enum MmDataContainerType
	{
		/// <summary>
		/// Numbering starts at 1, so default(MmDataContainerType), which is 0, names no member. An
		/// unassigned field of this type matches none of the four cases.
		/// </summary>
		mmDataContainerTypeNone = 1,
		mmDataContainerTypeCustom = 2,
		mmDataContainerTypeTable = 3,
		mmDataContainerTypeCustomProperties = 4,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmDirectory")]
	public enum MmDirectory
	{
		/// <summary>
		/// Each value is passed to Application.GetPath to ask for that folder. For example,
		/// GetPath(MmDirectory.mmDirectoryTemplates) sends 4; 0 is not a member.
		/// </summary>
		mmDirectoryApplication = 1,
		mmDirectorySystem = 2,
		mmDirectoryMyMaps = 3,
		mmDirectoryTemplates = 4,
		mmDirectoryImages = 5,
		mmDirectoryBackgroundImages = 6,
		mmDirectoryIcons = 7,
		mmDirectoryShapes = 8,
		mmDirectoryMapParts = 9,
		mmDirectoryStyles = 10,
		mmDirectoryMapMarkerLists = 11,
		mmDirectoryMacros = 12,
		mmDirectoryLocal = 13,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmEventTime")]
	public enum MmEventTime
	{
		/// <summary>
		/// Passed to FireEventHandler as time, to say whether it is raised before (1) or after (2);
		/// 0 is not a member.
		/// </summary>
		mmEventTimeBefore = 1,
		mmEventTimeAfter = 2,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmFloatingTopicGrowthDirection")]
	public enum MmFloatingTopicGrowthDirection
	{
		/// <summary>
		/// These numbers do not line up with MmTopicGrowthDirection: Tree is 3 here but 2 there.
		/// Casting one enum to the other through int therefore picks the wrong layout, for example
		/// floating Tree (3) becomes OrgChart.
		/// </summary>
		mmFloatingTopicGrowthDirectionMap = 1,
		mmFloatingTopicGrowthDirectionRightMap = 2,
		mmFloatingTopicGrowthDirectionTree = 3,
		mmFloatingTopicGrowthDirectionSplitTree = 4,
		mmFloatingTopicGrowthDirectionOrgChart = 5,
		mmFloatingTopicGrowthDirectionUpOrgChart = 6,
		mmFloatingTopicGrowthDirectionSplitOrgChart = 7,
		mmFloatingTopicGrowthDirectionAdaptiveMap = 8,
		mmFloatingTopicGrowthDirectionFlowchart = 9,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmGraphicType")]
	public enum MmGraphicType
	{
		/// <summary>
		/// Zero-based, so default(MmGraphicType) is Bmp.
		/// </summary>
		mmGraphicTypeBmp = 0,
		mmGraphicTypeJpeg = 1,
		mmGraphicTypeGif = 2,
		mmGraphicTypePng = 3,
		mmGraphicTypeEmf = 4,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmTopicGrowthDirection")]
	public enum MmTopicGrowthDirection
	{
		mmTopicGrowthDirectionMap = 1,
		mmTopicGrowthDirectionTree = 2,
		mmTopicGrowthDirectionOrgChart = 3,
		mmTopicGrowthDirectionAutomatic = 4,
		mmTopicGrowthDirectionFlowchart = 5,
	}


	// Delegates
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.IBusinessTypeEvents_BusinessTopicAddedEventHandler")]
	public delegate void IBusinessTypeEvents_BusinessTopicAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)]Document pDocument, [In, MarshalAs(UnmanagedType.Interface)]Topic pTopic);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.IBusinessTypeEvents_RefreshEventHandler")]
	public delegate void IBusinessTypeEvents_RefreshEventHandler([In, MarshalAs(UnmanagedType.Interface)]Document pDocument, [In, MarshalAs(UnmanagedType.Interface)]Topic pTopic);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICommandEvents_ClickEventHandler")]
	public delegate void ICommandEvents_ClickEventHandler();
	/// <summary>
	/// Both flags are passed by reference, in and out. A handler reads the current values and may
	/// overwrite either; a flag it leaves untouched goes back unchanged.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICommandEvents_UpdateStateEventHandler")]
	public delegate void ICommandEvents_UpdateStateEventHandler([In, Out]ref bool pEnabled, [In, Out]ref bool pChecked);
	/// <summary>
	/// Because the parameter is out, C# makes every handler assign pCanDefineProperties before
	/// returning. There is no value the host gets by default.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICustomPropertiesDefinitionEvents_CanDefinePropertiesEventHandler")]
	public delegate void ICustomPropertiesDefinitionEvents_CanDefinePropertiesEventHandler(out bool pCanDefineProperties);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICustomPropertiesDefinitionEvents_CanShowBasicOrAllPropertiesEventHandler")]
	public delegate void ICustomPropertiesDefinitionEvents_CanShowBasicOrAllPropertiesEventHandler(out bool pCanShowBasicOrAllProperties);
	/// <summary>
	/// pCancel is out, so every handler must assign it before returning, even when it does nothing
	/// with pTopic.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.IDataContainerDefinitionEvents_StartEditorEventHandler")]
	public delegate void IDataContainerDefinitionEvents_StartEditorEventHandler([In, MarshalAs(UnmanagedType.Interface)]Topic pTopic, out bool pCancel);
	/// <summary>
	/// pSource arrives as an IDispatch object and pExtra as a VARIANT passed both ways. pExtra's
	/// runtime type therefore varies, and a handler may replace it with another value for the host
	/// to read back.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.IEventEvents_FireEventHandler")]
	public delegate void IEventEvents_FireEventHandler([In]int eventFlag, [In]MmEventTime time, [In, MarshalAs(UnmanagedType.IDispatch)]object pSource, [In, Out, MarshalAs(UnmanagedType.Struct)]ref object pExtra);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ITeamApplicationEvents_ConnectionStateChangedEventHandler")]
	public delegate void ITeamApplicationEvents_ConnectionStateChangedEventHandler([In]MmConnectionState ConnectionState);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ITransactionEvents_ExecuteEventHandler")]
	public delegate void ITransactionEvents_ExecuteEventHandler([In, MarshalAs(UnmanagedType.Interface)]Document pDocument);


	// COM Interop Classes and Interfaces
	[ComImport, Guid("4E860C54-F02D-4550-B416-C37D553EE5E6"), TypeIdentifier]
	public interface IDocument : IBaseObject
	{
		/// <summary>
		/// Redeclared with new because COM interop builds a derived interface's slot table only
		/// from its own declarations. Without this, IsValid inherited from IBaseObject would not be
		/// callable through IDocument.
		/// </summary>
		[DispId(21)]
		new bool IsValid
		{
			get;
		}

		[DispId(32)]
		bool IsReadOnly
		{
			get;
		}

		[DispId(36)]
		Selection Selection
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(100)]
		void Close();

		[DispId(101)]
		void Save();

		/// <summary>
		/// saveAsCopy defaults to false. C# compiles optional values into each call site, so
		/// changing a default reaches callers only when they are rebuilt.
		/// </summary>
		[DispId(102)]
		void SaveAs([In, MarshalAs(UnmanagedType.BStr)]string pFileName, [In]bool saveAsCopy = false);

		/// <summary>
		/// The returned Transaction does nothing by itself. Attach its Execute handlers, then call
		/// Start.
		/// </summary>
		[DispId(106)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Transaction NewTransaction([In, MarshalAs(UnmanagedType.BStr)]string pUndoCaption);

		[DispId(61001)]
		bool IsEditable
		{
			get;
		}

		[DispId(70002)]
		Topic VisibleCentralTopic
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[param: In, MarshalAs(UnmanagedType.Interface)]
			set;
		}
	}

	/// <summary>
	/// Enumerable, so foreach walks the collection. Items come out as object and must be cast to
	/// Document.
	/// </summary>
	[ComImport, Guid("C8574969-FEBE-45A4-970B-5DB65C70BCA0"), DefaultMember("Item"), TypeIdentifier]
	public interface IDocuments : System.Collections.IEnumerable
	{
		[DispId(100)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Document Add([In]bool Visible = true);

		[DispId(102)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Document Open([In, MarshalAs(UnmanagedType.BStr)]string pFileName, [In, MarshalAs(UnmanagedType.BStr)]string pPassword = "", [In]bool Visible = true);
	}

	/// <summary>
	/// Shared base of IDocument and Topic. Both repeat IsValid, since inherited members get no slot
	/// in a derived COM interface.
	/// </summary>
	[ComImport, Guid("0B29A847-E509-41F0-94A7-E615EB78F4D2"), TypeIdentifier]
	public interface IBaseObject
	{
		bool IsValid
		{
			get;
		}
	}

	/// <summary>
	/// Root of the model: documents, ribbon, commands and business types are all reached from these
	/// properties. No InterfaceType is given, so binding is dual and declaration order fixes the
	/// slot each call uses. Reordering or removing members changes which host method runs.
	/// </summary>
	[ComImport, Guid("B5C7C55B-870D-446C-9F79-F82BB4656FE4"), TypeIdentifier]
	public interface Application
	{
		Documents AllDocuments
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		Document ActiveDocument
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The window handle as a 32-bit int. Wrap it as new IntPtr(hWnd) where an API expects a
		/// handle.
		/// </summary>
		int hWnd
		{
			get;
		}

		Ribbon Ribbon
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		Commands Commands
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		BusinessTypes BusinessTypes
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Returns the folder for the given MmDirectory, converted from a BSTR to a .NET string.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetPath([In]MmDirectory directory);

		void ShowHelp([In]int helpId);
	}

	/// <summary>
	/// Documents and Document add no members. They are the types other members return, while the
	/// callable members live on IDocuments and IDocument.
	/// </summary>
	[ComImport, Guid("A1E6CA4C-4672-4A0C-95CC-4FD1264D3E11"), TypeIdentifier]
	public interface Documents : IDocuments
	{
	}

	[ComImport, Guid("9998D591-1BCC-4339-93F4-F7407FF2BBDC"), TypeIdentifier]
	public interface Document : IDocument
	{
	}

	[ComImport, Guid("69F8CD97-E7CA-4D22-B074-9B4F29573209"), TypeIdentifier]
	public interface Selection
	{
		Topic PrimaryTopic
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	/// <summary>
	/// Start runs the Execute handlers with the transaction's document as one undo step.
	/// </summary>
	[ComImport, Guid("A03EC5CB-7928-40F3-A398-D707D99FEE50"), TypeIdentifier]
	public interface Transaction
	{
		/// <summary>
		/// Attach Execute before calling Start, since Start is the call that runs the handlers; a
		/// handler attached afterwards misses that run.
		/// </summary>
		void Start();

		event ITransactionEvents_ExecuteEventHandler Execute;
	}

	[ComImport, Guid("9886B403-94A9-4882-835C-20646A9A7002"), TypeIdentifier]
	public interface Topic : IBaseObject
	{
		/// <summary>
		/// Repeated for the same slot-table reason as IDocument.IsValid.
		/// </summary>
		new bool IsValid
		{
			get;
		}

		string Xml
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string Text
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string Guid
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		Document Document
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		BusinessTopic BusinessTopic
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		Color FillColor
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		DataContainer DataContainer
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		SubTopicsLayout SubTopicsLayout
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Items of the returned Topics come out as object and need a cast to Topic. Topics.Count
		/// gives their number without enumerating.
		/// </summary>
		Topics AllSubTopics
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		Notes Notes
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		TopicTitle Title
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Attributes are fetched per pUri, and all values are read and written as strings through
		/// the returned CustomAttributes. Numbers or dates must be formatted and parsed by the
		/// caller.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		CustomAttributes GetAttributes([In, MarshalAs(UnmanagedType.BStr)]string pUri);

		/// <summary>
		/// Returns nothing: a type named Image would clash with System.Drawing.Image where both
		/// namespaces are used.
		/// </summary>
		void CreateImage([In, MarshalAs(UnmanagedType.BStr)]string pFileName);

		/// <summary>
		/// Returns the topic it creates, so calls can be chained to build a subtree. For example,
		/// t.AddSubTopic("A").AddSubTopic("B") adds B under A.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		Topic AddSubTopic([In, MarshalAs(UnmanagedType.BStr)]string pText);

		void ResetDirty();

		void Delete();
	}

	[ComImport, Guid("C7046D7A-EF1A-4C5B-A58E-10A5492D0BDA"), TypeIdentifier]
	public interface Topics : System.Collections.IEnumerable
	{
		int Count
		{
			get;
		}
	}

	[ComImport, Guid("1F26EF4F-7D20-4430-B303-CE872A2E72B5"), TypeIdentifier]
	public interface BusinessTopic
	{
		string BusinessTypeUri
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string BusinessTypeVariationUri
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}

	[ComImport, Guid("9615CF9E-DC5C-432F-8714-3676B9CA03C6"), TypeIdentifier]
	public interface CustomAttributes
	{
		void SetAttributeValue([In, MarshalAs(UnmanagedType.BStr)]string pName, [In, MarshalAs(UnmanagedType.BStr)]string pValue);

		[return: MarshalAs(UnmanagedType.BStr)]
		string GetAttributeValue([In, MarshalAs(UnmanagedType.BStr)]string pName);

		bool HasAttribute([In, MarshalAs(UnmanagedType.BStr)]string pName);
	}

	[ComImport, Guid("AC8BC1FE-1353-43C7-90E6-79F42B13D02E"), TypeIdentifier]
	public interface Color
	{
		/// <summary>
		/// Takes four separate ints in alpha, red, green, blue order. Topic.FillColor gives the
		/// object to call it on.
		/// </summary>
		void SetARGB([In]int alpha, [In]int red, [In]int green, [In]int blue);
	}

	[ComImport, Guid("4E2D79C2-BAAF-4284-9971-864A0DA942F1"), TypeIdentifier]
	public interface DataContainer
	{
		bool Visible
		{
			get;
			set;
		}

		CustomProperties CustomProperties
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	[ComImport, Guid("99EA6E62-6896-43AC-A706-D11E57743ACC"), TypeIdentifier]
	public interface CustomProperties
	{
		/// <summary>
		/// Values travel as VARIANTs. GetCustomPropertyValue returns an object whose runtime type
		/// depends on what was stored, so cast the result rather than assuming a string.
		/// SetCustomPropertyValue accepts any value that can be wrapped in a VARIANT.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetCustomPropertyValue([In, MarshalAs(UnmanagedType.BStr)]string pName);

		void SetCustomPropertyValue([In, MarshalAs(UnmanagedType.BStr)]string pName, [In, MarshalAs(UnmanagedType.Struct)]object value);
	}

	[ComImport, Guid("2DECF3E1-0E05-48C5-89A1-622AD785E610"), TypeIdentifier]
	public interface SubTopicsLayout
	{
		MmTopicGrowthDirection TopicGrowthDirection
		{
			get;
			set;
		}

		MmFloatingTopicGrowthDirection FloatingTopicGrowthDirection
		{
			get;
			set;
		}
	}

	[ComImport, Guid("A9DE91C6-6544-4393-9022-BFC8168CF651"), TypeIdentifier]
	public interface Notes
	{
		string TextXHTML
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}

	[ComImport, Guid("3962906C-5D8F-4FCD-91DF-F3E2FCC229DF"), TypeIdentifier]
	public interface TopicTitle
	{
		string Text
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}

	/// <summary>
	/// Adding a type whose URI is registered already gives the registered type.
	/// </summary>
	[ComImport, Guid("3DB86F54-2AD7-49F3-AB85-3324F9278BC5"), TypeIdentifier]
	public interface BusinessTypes
	{
		/// <summary>
		/// Keep the returned BusinessType. Its BusinessTopicAdded and Refresh events are how
		/// handlers get attached, and its Delete removes the registration.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		BusinessType Add([In, MarshalAs(UnmanagedType.BStr)]string pUri, [In, MarshalAs(UnmanagedType.BStr)]string pIconFileName);
	}

	/// <summary>
	/// BusinessTopicAdded is raised when a topic gets this type or a map part holding such a topic
	/// is inserted; Refresh when the user refreshes such a topic.
	/// </summary>
	[ComImport, Guid("35060293-7D95-4C61-8780-BDB8ECDC485C"), TypeIdentifier]
	public interface BusinessType
	{
		void AddVariation([In, MarshalAs(UnmanagedType.BStr)]string pVariationUri, [In, MarshalAs(UnmanagedType.BStr)]string pIconFileName);

		void Delete();

		event IBusinessTypeEvents_BusinessTopicAddedEventHandler BusinessTopicAdded;

		event IBusinessTypeEvents_RefreshEventHandler Refresh;
	}

	[ComImport, Guid("DE610915-8D6E-496C-B604-9918AC1FA058"), TypeIdentifier]
	public interface Ribbon
	{
		/// <summary>
		/// Returns null when no tab has that URI.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		ribbonTab FindTab([In, MarshalAs(UnmanagedType.BStr)]string pUri);

		/// <summary>
		/// Calling FindTab with the same pUri first lets a caller reuse a tab that is already there
		/// instead of adding another.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		ribbonTab AddTab([In, MarshalAs(UnmanagedType.BStr)]string pTitle, [In, MarshalAs(UnmanagedType.BStr)]string pUri);
	}

	[ComImport, Guid("55182BB1-C98C-4357-A810-7084BE2A0AD1"), TypeIdentifier]
	public interface ribbonTab
	{
		[return: MarshalAs(UnmanagedType.Interface)]
		RibbonGroup AddGroup([In, MarshalAs(UnmanagedType.BStr)]string pTitle);

		void Delete();
	}

	[ComImport, Guid("ABF83AB0-9E52-4C32-9AF4-1765223B316E"), TypeIdentifier]
	public interface RibbonGroup
	{
		/// <summary>
		/// The returned Control is the button for pCommand in this group. Tab, group, Control and
		/// Command each have their own Delete, so removing a button and removing its Command are
		/// separate calls.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		Control AddButton([In, MarshalAs(UnmanagedType.Interface)]Command pCommand);

		void Delete();
	}

	[ComImport, Guid("1655AF1E-4F75-42E0-800A-70ACE99025BF"), TypeIdentifier]
	public interface Control
	{
		void Delete();
	}

	[ComImport, Guid("2F81372A-9B94-430D-935A-DB4FC0C29C61"), TypeIdentifier]
	public interface Commands
	{
		/// <summary>
		/// The returned Command is what RibbonGroup.AddButton places, and it raises Click and
		/// UpdateState. Keep it alive while its handlers must run.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		Command Add([In, MarshalAs(UnmanagedType.BStr)]string pAddInName, [In, MarshalAs(UnmanagedType.BStr)]string pCommandName);
	}

	[ComImport, Guid("00FC4D8F-59AD-40DB-8B28-74F3C2FE0287"), TypeIdentifier]
	public interface Command
	{
		string Caption
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string ToolTip
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		void Delete();

		event ICommandEvents_ClickEventHandler Click;

		event ICommandEvents_UpdateStateEventHandler UpdateState;
	}
}
