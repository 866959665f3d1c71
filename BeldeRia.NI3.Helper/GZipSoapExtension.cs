using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO ;
using System.IO.Compression;
using System.Security.Principal;

using Xceed.Compression;

namespace BeldeRia.NI3.Helper
{
	// This class merely defines the SoapExtension-derived class. This
	// is the class that must be overridden to create a SoapExtension that
	// modifies messages after serialization or before deserialization.
	public class GZipSoapExtension : SoapExtension 
	{
		/// <summary>
		/// Stream we supply to higher level code.
		/// </summary>
		Stream m_intermediateStream = null ;
		/// <summary>
		/// The stream we're supplied with.
		/// This will be the complete message or the processed message and
		/// will be compressed.
		/// </summary>
		Stream m_originalStream = null ;

		/// <summary>
		/// our constructor don't need any special initializaton
		/// </summary>
		public GZipSoapExtension ()
		{
		}
			
		/// <summary>
		/// SOAP Extensions must implement GetInitializer. When accessing an XML
		/// Web service, methods with an applied SoapExtension attribute are
		/// controlled by the SoapExtensino for additional processing on the SOAP
		/// messages/streams.
		/// The GetInitializer method has overloaded versions, which must return
		/// an object specific to each version. You do not have to implement both
		/// versions of the GetInitializer method. This example implements both
		/// so you can see each one.
		/// </summary>
		/// <param name="methodInfo">An instance of the LogicalMethodInfo class,
		/// in the version of GetInitializer intended for the method-based group.</param>
		/// <param name="attribute">An instance of the actual SoapExtensionAttribute
		/// class, in the version of GetInitializer intended for the method-based group.</param>
		/// <returns>An instance of the custom type (defined in the code below) the
		/// GZipSoapExtension uses.</returns>
		public override Object GetInitializer(LogicalMethodInfo methodInfo, 
			SoapExtensionAttribute attribute) 
		{
			// return the method's GZipSoapExtensionAttribute as the initializer
			return ( methodInfo.GetCustomAttribute (typeof (GZipSoapExtensionAttribute) )
				as GZipSoapExtensionAttribute ) ;
		}

		/// <summary>
		/// Return nil in this case since the code below isn't interested in the
		/// constructor-based group for its code.
		/// </summary>
		/// <param name="webServiceType">The consumer-inherited type that represents
		/// the second (optional) constructor-based group intended to be used by the
		/// SOAP extension.</param>
		/// <returns>The object to use as the initializer for the extender attribute.</returns>
		public override Object GetInitializer(Type webServiceType) 
		{
			return null;
		}

		/// <summary>
		/// This method is the overridden initializer for SOAP extensions that are
		/// overidden. When this overridded version is called by the runtime, 
		/// a custom Object is also passed in, 
		/// specifically the value that is returned from the GetInitializer method.
		/// This step gives the SOAP extension an opportunity to initialize any data
		/// before the SOAP request is sent. The GetInitializer method may cache the
		/// single instance as an instance member of the SOAP extension class.
		/// </summary>
		/// <param name="initializer">The object that the SOAP
		/// extension constructor returns.</param>
		public override void Initialize(Object initializer) 
		{
			// shouldn't be hardcoded, but since there's only one license
			// needed for this extension, that is used only by our code, it is acceptable
			Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX" ;
		}

		/// <summary>
		/// Using ChainStream, you obtain a reference to the two streams that are
		/// passed between SOAP extensions in the chain. One stream contains the
		/// messages that are passed further up the chain, and the other stream
		/// contains the messages that are returned by the web service. You can
		/// cache either one or both of the streams. This gives the SOAP extension
		/// the ability to inspect, modify, and even completely replace the messages
		/// that are passed between SOAP extensions. Before the SOAP extension
		/// can inspect, modify, or replace the message, the message must be
		/// deserialized from SOAP/XML into a managed Microsoft .NET Framework
		/// object structure. Likewise, after the SOAP extension has completed
		/// inspecting, modifying, or replacing the message, the message must be
		/// reserialized back into SOAP/XML before the message can be transmitted.
		/// By doing this additional work in the ChainStream method, you gain the
		/// ability to modify the messages, but also gain the additional overhead
		/// of serializing and deserializing.
		/// </summary>
		/// <param name="stream">An instance of the Stream class that holds the
		/// message that is passed further up the chain. The registered SOAP
		/// extension generates a new stream for the other stream that is passed
		/// down the chain and returns it to the chain.</param>
		/// <returns>A new incoming or outgoing stream for the SOAP extension.</returns>
		public override Stream ChainStream( Stream stream )
		{
			m_originalStream = stream ;
			m_intermediateStream  = new MemoryStream () ;
			return m_intermediateStream ;
		}

		/// <summary>
		/// Called by ASP.NET to handle stream modification.
		/// </summary>
		/// <param name="message">The outgoing or incoming SoapMessage (in the chain).</param>
		public override void ProcessMessage ( SoapMessage message ) 
		{
			switch ( message.Stage ) 
			{
				case SoapMessageStage.AfterSerialize :
					m_intermediateStream.Position = 0 ;
					using ( CompressedStream destination = new CompressedStream ( m_originalStream ) ) 
					{
						destination.Transient = true ;
						StreamCopy ( m_intermediateStream, destination ) ;
					}
					break; 
				case SoapMessageStage.BeforeDeserialize :
					using ( CompressedStream source = new CompressedStream ( m_originalStream ) ) 
					{
						source.Transient = true ;
						StreamCopy ( source, m_intermediateStream ) ;
					}
					m_intermediateStream.Position = 0 ;
					break; 
				case SoapMessageStage.BeforeSerialize :
				case SoapMessageStage.AfterDeserialize :
				default :
					break;
			} // end: switch
		}

		/// <summary>
		/// Pretty standard stream copy. From Microsoft Knowledgebase article KB q314123
		/// </summary>
		/// <param name="source">Source stream to copy from.</param>
		/// <param name="destination">Destination stream to copy to.</param>
		void StreamCopy ( Stream source, Stream destination ) 
		{
			byte[] buffer = new byte [ 0x10000 ] ;
			int iLength ;
			while(( iLength = source.Read ( buffer, 0, buffer.Length ) ) > 0 ) 
			{
				destination.Write ( buffer, 0, iLength ) ;
			} // end: while
			destination.Flush () ;
		}

	}
}
