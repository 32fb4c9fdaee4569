/*
 * A list of analysis messages that can report the most severe message type it holds.
 */
using System.Collections.Generic;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class AnalyzeMessageList : List<AnalyzeMessageItem>
    {
        public AnalyzeMessageList()
            :base()
        {
        }

        /// <summary>
        /// Severity only rises: Error wins over Warning. A Warning that follows an Error keeps
        /// Error, because the Warning branch requires the current result to be Ok. An empty list
        /// yields Ok.
        /// </summary>
        public AnalyzeMessageType GetWorstMessageType()
        {
            AnalyzeMessageType type = AnalyzeMessageType.Ok;
            foreach(AnalyzeMessageItem item in this)
            {
                if (item.MessageType == AnalyzeMessageType.Warning && type == AnalyzeMessageType.Ok)
                {
                    type = AnalyzeMessageType.Warning;
                }
                else if (item.MessageType == AnalyzeMessageType.Error)
                {
                    type = AnalyzeMessageType.Error;
                }
            }
            return type;
        }
    }
}
