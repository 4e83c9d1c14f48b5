// Stand-in for JALTALORCerberusSRA.Net, the licence manager's client library that src/Cerberus.cs
// calls (checkSim, getHWID, getSerialNumber). This licence manager ALWAYS refuses: CHECK_SIM answers
// ACTIVE, DOWNLOAD and UPDATE false with a refusing RETURN_CODE, and the HWID and the serial number
// are refused too. Nothing (request, setting, date, file or environment) changes its answers.

namespace JALTALORCerberusSRA.Net
{
	public class Cerberus
	{
		/// <summary>
		/// Return code of a refused request; the launcher accepts only 0 and 1 (Cerberus.isOK).
		/// </summary>
		private const string refusedCode = "2";

		private const string refusedMessage = "Licence refused: this machine has no licence";

		/// <summary>
		/// Answers every CHECK_SIM_REQUEST with a refusal; the request is not read.
		/// </summary>
		public string checkSim(string requestXml)
		{
			return "<CHECK_SIM_RESPONSE>"
				+ "<ACTIVE>false</ACTIVE>"
				+ "<DOWNLOAD>false</DOWNLOAD>"
				+ "<UPDATE>false</UPDATE>"
				+ "<RETURN_CODE>" + refusedCode + "</RETURN_CODE>"
				+ "<RETURN_MESSAGE>" + refusedMessage + "</RETURN_MESSAGE>"
				+ "</CHECK_SIM_RESPONSE>";
		}

		/// <summary>
		/// Refuses the hardware id: the answer holds no HWID.
		/// </summary>
		public string getHWID()
		{
			return "<GET_HWID_RESPONSE>"
				+ "<RETURN_CODE>" + refusedCode + "</RETURN_CODE>"
				+ "<RETURN_MESSAGE>" + refusedMessage + "</RETURN_MESSAGE>"
				+ "</GET_HWID_RESPONSE>";
		}

		/// <summary>
		/// Refuses the serial number: the answer holds no SERIAL_NUMBER.
		/// </summary>
		public string getSerialNumber()
		{
			return "<GET_SERIAL_NUMBER_RESPONSE>"
				+ "<RETURN_CODE>" + refusedCode + "</RETURN_CODE>"
				+ "<RETURN_MESSAGE>" + refusedMessage + "</RETURN_MESSAGE>"
				+ "</GET_SERIAL_NUMBER_RESPONSE>";
		}
	}
}
