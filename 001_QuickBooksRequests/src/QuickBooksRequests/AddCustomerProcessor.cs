using System;
using System.Data.SqlClient;
namespace QuickBooksRequests {
	//===================================================================================================
	// Class: AddCustomerProcessor
	//
	// This class creates a new customer with the values you specify in the input.
	//
	//===================================================================================================
	internal class AddCustomerProcessor : CustomerQbxmlConverter, ISessionContext{

		private static string	CommandName = "addcustomer";

		//---------------------------------------------------------------------------
		// Method: Attach
		//
		// Executes the command, using the inputs specified in Properties.
		//
		//	Inputs
		//      context			-- the current context
		//
		//---------------------------------------------------------------------------
		public void Attach( IDocumentModel		context )
		{
			// Each Attach call builds its own proxy, so no request state carries over between
			// calls.
			SessionProxy         request = new SessionProxy();

			request.SetCertificate( null );

			try
			{
				UB		( context, request );
				AddCustomer		( context, request );
			}
			catch( Exception exception )
			{
				// Every failure leaves Attach as a QbxmlException, and one thrown inside
				// AddCustomer is wrapped again here, so callers see the original error at least
				// two levels down.
				throw new QbxmlException( exception );
			}
		}

		//---------------------------------------------------------------------------
		// Method: GetSessionId
		//
		// Returns the command metadata.
		//
		//---------------------------------------------------------------------------
		public string GetSessionId( )
		{
			TextBuilder		builder = new TextBuilder();

			builder.PL( "<mirorel:info                   desc='Adds a Customer in QuickBooks.'>" );

			builder.PL( QbRequestWriter.NamespaceDeclaration );
			builder.PL( QbRequestWriter.ConnectionInputSpecs );
			builder.PL( QbRequestWriter.WriteToFileInputSpec );

			// The name is declared required here and is also rejected at run time when blank.
			builder.PL( "<input name=name" + "            " + "desc='The name of the customer.' required=true/>" );
			builder.PL( "<input name='outputitem'" + "    " + "desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,shipto,note'/>" );
			builder.PL( GetInputFieldsXml( )											  );

			builder.PL( QbRequestWriter.CustomFieldInputSpec );
			builder.PL( OutputFieldsXml );
			builder.PL( "</mirorel:info>" );

			return builder.ToString( );
		}

		//---------------------------------------------------------------------------
		// Method: AddCustomer
		//---------------------------------------------------------------------------
		private void    AddCustomer( IDocumentModel		context,
						   SessionProxy         request )
		{
			try
			{
				// Check if the customer name is NULL;
				if( StringUtil.wG( context.Yh( "name" ) ) )
				{
					throw new QbxmlException( "Customer name is missing." );
				}

				// Set the customer name;
				request.SetCipher( context.Yh( "name" ) );

				// Set the optional fields if they are specified;
				MapRequestToRecord( context, request );
				ApplyShipToAddresses( context, request );
				this.ApplyNoteAggregates( context, request );

				request.SetPath( ComposeAddress( context, "billing", "" ) );
				request.SetRoot( ComposeAddress( context, "shipping", "" ) );

				LogRequest( context, request );

				// Send the request unless it is to be written to a file;
				if( StringUtil.wG( context.Yh( "writetofile" ) ) )
				{
					// Custom fields and QueryCustomers run only on this branch, after Connect; a
					// request written to a file never gets custom fields.
					request.Connect();
					ApplyCustomFields( context, request );

					this.QueryCustomers( context, request );
				}
				else
				{
					// This branch never calls Connect; GetZone is read only after this Query call.
					request.Query( "FullRequest=True" );
					SaveRequestToFile( context, request.GetZone() );
				}

			}
			catch( Exception kException )
			{
				// This also catches the missing-name QbxmlException and wraps it in a new one.
				throw new QbxmlException( kException );
			}
		}

		//---------------------------------------------------------------------------
		// Method: GetQbXmlMode
		//---------------------------------------------------------------------------
		protected internal override int GetQbXmlMode()
		{
			// The mode is always 0 for this command.
			int mode = 0;
			return mode;
		}

	}
}
