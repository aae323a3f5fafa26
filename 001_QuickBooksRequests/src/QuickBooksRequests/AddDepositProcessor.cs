using System.Data.SqlClient;
namespace QuickBooksRequests {
	//===================================================================================================
	// Class: AddDepositProcessor
	//
	// This class adds a deposit with the values you specify in the input.
	//
    //===================================================================================================
	
	internal class AddDepositProcessor : DepositRequestBase, ISessionContext{

		//---------------------------------------------------------------------------
		// Method: Attach
		//
		// Executes the command, using the inputs specified in Properties.
		//
		//	Inputs
		//      context			-- the current context
		//
		//---------------------------------------------------------------------------
		public void Attach( IDocumentModel				context )
		{
			RecordListProxy       request = new RecordListProxy();

			// copy the input to request object;
			this.ConfigureReceiveSession( context, request );
			// Header fields are mapped before LogRequest runs, and this happens on both branches.
			MapHeaderFields( context, request );
			LogRequest( context, request );

			// send the request unless it is to be written to a file;
			if( StringUtil.wG( context.Yh( "writetofile" ) ) )
			{
				// Reset runs before custom fields are applied, and only on the sending branch. A
				// request saved to a file therefore carries no custom fields.
				request.Reset( );
				this.ApplyCustomFields( context, request );
				WriteResponse( context, request );
			}
			else
			{
				// FullRequest=True has to be set before GetSource is read, so the saved file holds
				// the complete request.
				request.Query( "FullRequest=True" );
				SaveRequestToFile( context, request.GetSource( ) );
			}
		}

		//---------------------------------------------------------------------------
		// Method: GetSessionId
		//
		// Returns the command metadata.
		//
		// Returns
		//	Command info.
		//---------------------------------------------------------------------------
		public string GetSessionId( )
		{
			TextBuilder		builder = new TextBuilder();

			builder.PL( "<mirorel:info                   desc='Adds a Deposit in QuickBooks.'>" );

			builder.PL(QbRequestWriter.NamespaceDeclaration );
			builder.PL(QbRequestWriter.ConnectionInputSpecs );
			builder.PL(QbRequestWriter.WriteToFileInputSpec );

			// outputitem selects whether each output item is a whole deposit or one of its line
			// items. When it is not given, the default is transaction.
			builder.PL( "<input name='outputitem'" + "         " + "desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>" );
			builder.PL( CashBackInputs(  ) );
			builder.PL( DepositLineInputs(  ) );
			builder.PL( DepositRequestBase.OutputFields );
			builder.PL(QbRequestWriter.CustomFieldInputSpec );
			builder.PL(DepositRequestBase.LineItemOutputFields );

			builder.PL( "</mirorel:info>" );

			return builder.ToString( );
		}
		//---------------------------------------------------------------------------
		// Method: GetQbXmlMode
		//---------------------------------------------------------------------------
		protected internal override int GetQbXmlMode()
		{
			// Always 0 for adding deposits.
			int mode = 0;
			return mode;
		}
	}
}
