using System;
using System.Runtime.InteropServices;
using System.Security;

namespace WindowsPartitionManager.Helper;
/// <summary> 
/// Helper class containing Sink/Event interface implementation
/// for DiscFormat2Erase_Sink. 	
/// </summary>
[SuppressUnmanagedCodeSecurity]
[TypeLibType(TypeLibTypeFlags.FHidden)]
[ClassInterface(ClassInterfaceType.None)]
public sealed class DiscFormat2Erase_SinkHelper : DDiscFormat2EraseEvents
{
    /// <summary> 
    /// Keeps track of what cookie is assigned when subscribing for
    /// the event. This is used to unadvise the events later.
    /// </summary>
    private int m_dwCookie;

    /// <summary> 
    /// Keeps track of one update delegate.
    /// </summary>
    private DiscFormat2Erase_EventsHandler m_UpdateDelegate;

    /// <summary> 
    /// Constructor of the class
    /// <param name="eventHandler">delegate to the function to be called when event occurs</param>
    /// </summary>
    public DiscFormat2Erase_SinkHelper(DiscFormat2Erase_EventsHandler eventHandler)
    {
        // Sanity checks
        if (eventHandler == null)
            throw new ArgumentNullException("Delegate (callback function) cannot be null");

        // Initialize the stuff
        m_dwCookie = 0;
        // Only the constructor rejects a null delegate; the UpdateDelegate setter accepts one, and
        // Update would then throw NullReferenceException.
        m_UpdateDelegate = eventHandler;
    }

    /// <summary> 
    /// Implementation of the 'Update' method of the source/sink interface. 
    /// This is the method that gets called by the event source. 
    /// The arguments to the method are what we get to see when the events
    /// occur. Only one of the interfaces on the event sink is exposed as an 
    /// event. The 'ObjectSink' attribute is used to indicate the name of the
    /// interface that is exposed as an event and the COM delegate.
    /// This method is equivalent to an event delegate. 
    /// </summary>
    /// <param name="sender">IDispatch value containing the source object sending the event</param>
    /// <param name="elapsedTime">System.Object</param>
    /// <param name="estimatedTotalSeconds">System.Object</param>
    /// <returns>void</returns>
    public void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender,
        [In, MarshalAs(UnmanagedType.IDispatch)] int elapsedTime,
        [In, MarshalAs(UnmanagedType.IDispatch)] int estimatedTotalSeconds)
    {
        // Runs the delegate synchronously inside the COM callback, passing the sender and both
        // time values unchanged.
        m_UpdateDelegate(sender, elapsedTime, estimatedTotalSeconds);
    }

    /// <summary> 
    /// Property to keep track of what events cookie is assigned to the 
    /// caller for the event. 
    /// </summary>
    /// <value>integer indicating cookie</value>
    public int Cookie
    {
        get { return m_dwCookie; }
        // Must hold the value returned when advising so the same connection can be unadvised
        // later; it is 0 until set.
        set { m_dwCookie = value; }
    }

    /// <summary> 
    /// Property to indicate the caller what event delegate is used. 
    /// This is used by the caller to remove the handler from the
    /// invocation list at time of unadvising the event.
    /// <value><see cref="DiscFormat2Erase_EventsHandler"/> </value>
    /// </summary>
    public DiscFormat2Erase_EventsHandler UpdateDelegate
    {
        get { return m_UpdateDelegate; }
        set { m_UpdateDelegate = value; }
    }
}
