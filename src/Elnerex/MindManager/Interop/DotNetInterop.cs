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
		/// Values mirror the host's numbering and are passed across COM as plain integers, so
		/// renumbering breaks the mapping.
		/// </summary>
		mmConnectionStateOffline = 0,
		mmConnectionStateSigningIn = 1,
		mmConnectionStateConnecting = 2,
		mmConnectionStateConnected = 3,
	}

	/// <summary>
	/// The TypeIdentifier scope and name must stay equal to the other embedded types so type
	/// equivalence with the host's interop types holds.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmCustomPropertyFormatType")]
	public enum MmCustomPropertyFormatType
	{
		/// <summary>
		/// Numbering starts at 0 and runs without gaps to 14; the host reads these integers, so
		/// inserting or reordering members changes meaning.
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
		/// Values start at 1, not 0, so a default-initialized field of this type matches no named
		/// member.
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
		/// Starts at 1; a zero value names no directory.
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
		/// Before and after are 1 and 2; zero is not a valid event time.
		/// </summary>
		mmEventTimeBefore = 1,
		mmEventTimeAfter = 2,
	}

	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.MmFloatingTopicGrowthDirection")]
	public enum MmFloatingTopicGrowthDirection
	{
		/// <summary>
		/// Values 1 to 9 are fixed by the host; keep the numbers when adding members.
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
		/// Starts at 0, unlike most other enums here that start at 1.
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
		/// <summary>
		/// Values are distinct from MmFloatingTopicGrowthDirection: Tree is 2 here but 3 there, so
		/// never cast one to the other.
		/// </summary>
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
	/// Both flags are passed by reference; the handler writes them back to the host to set the
	/// command's enabled and checked state.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICommandEvents_UpdateStateEventHandler")]
	public delegate void ICommandEvents_UpdateStateEventHandler([In, Out]ref bool pEnabled, [In, Out]ref bool pChecked);
	/// <summary>
	/// The out value must be assigned before returning, as C# requires for out parameters.
	/// </summary>
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICustomPropertiesDefinitionEvents_CanDefinePropertiesEventHandler")]
	public delegate void ICustomPropertiesDefinitionEvents_CanDefinePropertiesEventHandler(out bool pCanDefineProperties);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.ICustomPropertiesDefinitionEvents_CanShowBasicOrAllPropertiesEventHandler")]
	public delegate void ICustomPropertiesDefinitionEvents_CanShowBasicOrAllPropertiesEventHandler(out bool pCanShowBasicOrAllProperties);
	[TypeIdentifier("1e1d4af9-6640-49c1-a33b-8ce8b47c9785", "Elnerex.MindManager.Interop.IDataContainerDefinitionEvents_StartEditorEventHandler")]
	public delegate void IDataContainerDefinitionEvents_StartEditorEventHandler([In, MarshalAs(UnmanagedType.Interface)]Topic pTopic, out bool pCancel);
	/// <summary>
	/// pExtra is marshalled as a VARIANT both ways, so changes made by the handler return to the
	/// caller.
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
		/// The new modifier hides IBaseObject.IsValid; the DispId must still match the host's slot.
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
		/// The default keeps a plain save-as call from creating a copy.
		/// </summary>
		[DispId(102)]
		void SaveAs([In, MarshalAs(UnmanagedType.BStr)]string pFileName, [In]bool saveAsCopy = false);

		[DispId(106)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Transaction NewTransaction([In, MarshalAs(UnmanagedType.BStr)]string pUndoCaption);

		/// <summary>
		/// Dispatch IDs are the host's identifiers; members are reached by these numbers, not by
		/// name or order.
		/// </summary>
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

	[ComImport, Guid("C8574969-FEBE-45A4-970B-5DB65C70BCA0"), DefaultMember("Item"), TypeIdentifier]
	public interface IDocuments : System.Collections.IEnumerable
	{
		[DispId(100)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Document Add([In]bool Visible = true);

		/// <summary>
		/// Password defaults to an empty string and Visible to true when omitted.
		/// </summary>
		[DispId(102)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Document Open([In, MarshalAs(UnmanagedType.BStr)]string pFileName, [In, MarshalAs(UnmanagedType.BStr)]string pPassword = "", [In]bool Visible = true);
	}
}
