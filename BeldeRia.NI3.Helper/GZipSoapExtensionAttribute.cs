using System;
using System.Web.Services.Protocols;


namespace BeldeRia.NI3.Helper
{
	/// <summary>
	/// To associate the SOAP extension with the XML Web service proxy, you create an
	/// attribute that you apply to the methods you want to be monitored by the SOAP
	/// extension. You create this attribute by deriving a custom attribute class from
	/// SoapExtensionAttribute.
	/// 
	/// Assign an attribute to a Web service proxy method by declaring the method with the attribute.
	/// 
	/// If you want to be able to specify the order that SOAP extensions execute, you
	/// must override the Priority property of the SoapExtensionAttribute class and
	/// define a variable to store the priority that is passed to the class.
	/// </summary>
	// This class merely defines the SoapExtensionAttribute-derived class.
	// The runtime calls this class while processing the method to which it
	// has been applied. This attribute is how you notify the runtime of
	// your SOAP extension class and its requirement to be called. This
	// attribute can also carry extra data through fields and properties that
	// your SOAP extension can use during its execution.
	[AttributeUsage ( AttributeTargets.Method )]
	public class GZipSoapExtensionAttribute : SoapExtensionAttribute 
	{
		private int priority;

		// my constructor doesn't do much since all the data that needs to be 
		// transferred to the callback methods can be retrieved via the 
		// LogicalOperator, so don't need any special fields to be updated
		// when the attribute instance is created 
		public GZipSoapExtensionAttribute() 
		{
		}

		/// <summary>
		/// All extender attributes must implement the ExtensionType property.
		/// There is also a GroupID property that must be overridden only when
		/// more than one of the same type of SoapExtensionAttribute is applied
		/// to the same XML Web service method .
		/// </summary>
		public override Type ExtensionType 
		{
			get { 
				return typeof ( GZipSoapExtension ) ;
			}
		}

		/// <summary>
		/// set this attribute's priority
		/// </summary>
		public override int Priority 
		{
			get {
				return priority;
			}
			set {
				priority = value;
			}
		}
	}
}
