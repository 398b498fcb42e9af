/*
 * Decides at startup whether first-run setup is needed by reading account values, and shows a
 * modal setup dialog when none of the checks find existing configuration. Splash messages are sent
 * before and after the dialog, and a failure while showing it is logged and shown to the user. The
 * return value tells the caller whether setup was shown.
 */
using System;
using System.Windows.Forms;

internal sealed class StartupGuard
{
	public StartupGuard()
	{
	}
	internal static bool RunStartupChecks()
	{
		// Starts true, and any single passing check clears it; for example, tokenB set with tokenD
		// empty does not count.
		bool needsSetup = true;
		string tokenB = AccountProvider.GetTokenB();
		string tokenD = AccountProvider.GetTokenD();
		string stringE = AccountProvider.GetStringE();
		bool flagQ = AccountProvider.GetFlagQ();
		string stringD = AccountProvider.GetStringD();
		bool flagF = AccountProvider.GetFlagF();
		bool flagL = AccountProvider.GetFlagL();
		string stringC = AccountProvider.GetStringC();
		AccountProvider.GetStringJ();
		if (flagF)
		{
			needsSetup = false;
		}
		if (!string.IsNullOrEmpty(tokenB) && !string.IsNullOrEmpty(tokenD))
		{
			needsSetup = false;
		}
		if (!string.IsNullOrEmpty(stringE))
		{
			needsSetup = false;
		}
		if (flagQ)
		{
			needsSetup = false;
		}
		if (!string.IsNullOrEmpty(stringD))
		{
			needsSetup = false;
		}
		if (!string.IsNullOrEmpty(stringC) && flagL)
		{
			needsSetup = false;
		}
		if (needsSetup)
		{
			EventRouter.HandleSplashCommand(StringTable.LookupString(130635482));
			try
			{
				// The product id selects between the two setup dialogs.
				if (ClientTag.ProductId == 83)
				{
					PathSetupForm pathSetupForm = new PathSetupForm();
					pathSetupForm.ShowDialog();
				}
				else
				{
					SetupWizardForm setupWizardForm = new SetupWizardForm();
					setupWizardForm.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130635509), ex);
				MessageBox.Show(ex.Message, StringTable.LookupString(130620167));
			}
			// Also runs after a caught exception, so the closing splash message is always sent
			// once setup was attempted.
			EventRouter.HandleSplashCommand(StringTable.LookupString(130635500));
		}
		return needsSetup;
	}
}
