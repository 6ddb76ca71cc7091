/*
 * Declares the COM interop types for searching a media database:
 * IMediaDatabase.CreateSearchSession returns a SearchSession for one SearchTypeEnum,
 * ISearchSession and ISearchSession2 carry its time, event and track filters plus Start and Stop,
 * and ITimeline and ITimeline2 expose a timeline result as rows, columns, start and end Time64
 * values and a raw byte array. The delegates give the callback shapes for progress, result and
 * timeline reports, and each one passes the SearchSession involved. As ComImport interfaces with
 * the default dual layout, calls bind by each member's position in its declaration, so members
 * must not be reordered, inserted or removed.
 */
#pragma warning disable 1591

namespace Ixdalin.VideoSDK.GCALib
{
    using System;
    using System.Runtime.InteropServices;
    
    using Ixdalin.VideoSDK.MediaDatabase;
    
    
    /// <summary>
    /// TypeIdentifier with a scope and an identifier lets the runtime treat this delegate as the
    /// same type as one carrying the same pair in another assembly, and the same holds for the
    /// other delegates here.
    /// </summary>
    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.GCALib._ISearchSessionEvents_ProgressEventHandler")]
    public delegate void _ISearchSessionEvents_ProgressEventHandler([InAttribute()] int Progress, [InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] SearchSession pSearchSession);
    
    /// <summary>
    /// Entry point of a search; with ComImport, TypeIdentifier and no arguments, the runtime
    /// matches this interface to other definitions by its Guid alone.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("526C3656-FADA-4C63-A3D0-E8FEB0007BF7")]
    public interface IMediaDatabase
    {
        [DispIdAttribute(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        SearchSession CreateSearchSession([InAttribute()] SearchTypeEnum SearchType);
    }
    
    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.GCALib._IPlaybackControllerEvents_PlaybackSpeedEventHandler")]
    public delegate void _IPlaybackControllerEvents_PlaybackSpeedEventHandler([InAttribute()] int Rate);
    
    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.GCALib._ISearchSessionEvents_TimelineAvailableEventHandler")]
    public delegate void _ISearchSessionEvents_TimelineAvailableEventHandler([InAttribute()] SearchTypeEnum Type, [InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] ITimeline pResult, [InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] SearchSession pSearchSession);
    
    /// <summary>
    /// Time filters are Time64 properties, while event and track filters take one value per Add
    /// call and each kind has its own Clear call.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("7EA4139D-5EFE-4BD2-9EF7-211F199DA18C")]
    [TypeIdentifierAttribute()]
    public interface ISearchSession
    {
        
        int TimelineGranularity
        {
            [DispIdAttribute(3)]
            get;
            [DispIdAttribute(3)]
            [param: InAttribute()]
            set;
        }
        
        Time64 StartTimeFilter
        {
            [DispIdAttribute(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [DispIdAttribute(4)]
            [param: InAttribute()]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }
        
        Time64 EndTimeFilter
        {
            [DispIdAttribute(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [DispIdAttribute(5)]
            [param: InAttribute()]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }
        
        [DispIdAttribute(6)]
        void AddEventFilter([InAttribute()] EventTypeEnum EventType);
        
        [DispIdAttribute(7)]
        void AddIdentifierFilter([InAttribute()] int TrackID);
        
        [DispIdAttribute(9)]
        void ClearEventFilter();
        
        [DispIdAttribute(10)]
        void ClearIdentifierFilter();
        
        /// <summary>
        /// Timeout has a C# default of 0, so a call without an argument passes 0 across COM.
        /// </summary>
        [DispIdAttribute(11)]
        void Start([InAttribute()] int Timeout = 0);
        
        [DispIdAttribute(12)]
        void Stop();
    }
    
    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.GCALib._ISearchSessionEvents_ResultAvailableEventHandler")]
    public delegate void _ISearchSessionEvents_ResultAvailableEventHandler([InAttribute()] SearchTypeEnum Type, [InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] SearchResult pResult, [InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] SearchSession pSearchSession);
    
    /// <summary>
    /// Each new member hides the ISearchSession member of the same name, so a call through an
    /// ISearchSession2 reference binds to this declaration with the same DispId, while a call
    /// through an ISearchSession reference still binds to the base one.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("E25FAC54-1A0D-44D2-8752-BDFDBA3E4269")]
    [TypeIdentifierAttribute()]
    public interface ISearchSession2 : ISearchSession
    {
        
        new Time64 StartTimeFilter
        {
            [DispIdAttribute(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [DispIdAttribute(4)]
            [param: InAttribute()]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }
        
        new Time64 EndTimeFilter
        {
            [DispIdAttribute(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [DispIdAttribute(5)]
            [param: InAttribute()]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }
        
        [DispIdAttribute(6)]
        new void AddEventFilter([InAttribute()] EventTypeEnum EventType);
        
        [DispIdAttribute(7)]
        new void AddIdentifierFilter([InAttribute()] int TrackID);
        
        [DispIdAttribute(11)]
        new void Start([InAttribute()] int Timeout = 0);
        
        [DispIdAttribute(12)]
        new void Stop();
        
        /// <summary>
        /// Only on ISearchSession2: a session held as ISearchSession must be cast, which performs a
        /// QueryInterface, before this limit can be read or set.
        /// </summary>
        int NumEventLimit
        {
            [DispIdAttribute(15)]
            get;
            [DispIdAttribute(15)]
            [param: InAttribute()]
            set;
        }
    }
    
    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.GCALib._IPlaybackControllerEvents_PlaybackTimeEventHandler")]
    public delegate void _IPlaybackControllerEvents_PlaybackTimeEventHandler([InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] Time64 pCurrentPlaybackTime);
    
    /// <summary>
    /// Rows are read through the indexer named TimelineInfo, with row indices from 1 up to RowCount;
    /// row r is bit r - 1 of a column in GetRawData2.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("BD22B039-F99F-49DA-922E-EF54160ADE3C")]
    public interface ITimeline
    {
        
        int RowCount
        {
            [DispIdAttribute(3)]
            get;
        }
        
        int ColCount
        {
            [DispIdAttribute(4)]
            get;
        }
        
        /// <summary>
        /// IndexerName exposes this indexer as the property TimelineInfo to callers that do not use
        /// C# indexer syntax.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("TimelineInfo")]
        TimelineRowInfo this[[InAttribute()] int Row]
        {
            [DispIdAttribute(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        Time64 StartTime
        {
            [DispIdAttribute(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        Time64 EndTime
        {
            [DispIdAttribute(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("F2E5715D-C69A-4AEC-8D3A-CA2607DCB499")]
    public interface ITimeline2 : ITimeline
    {
        
        /// <summary>
        /// Marshals a SAFEARRAY of unsigned bytes into a managed byte array; it is reached only
        /// through ITimeline2, so a result held as ITimeline has to be cast first.
        /// </summary>
        [DispIdAttribute(10)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]
        byte[] GetRawData2();
    }
}
