/*
 * Parses a character stream of NMEA-style sentences and reports each completed sentence through
 * the NewNMEASentence event. Parse is fed one character at a time and keeps its position between
 * calls in the shared fields. '$' starts a sentence, and the text before the first comma selects
 * the sentence class through NMEASentence.Create. Each later field is passed to StoreField by
 * position. On '\r' the text after '*' is checked as a checksum, and Finish runs before the event
 * is raised. Text between '[' and ']' is copied without being read as delimiters.
 */
using System;
using System.Text;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// Class for a new NMEA sentence event.
    /// </summary>
    public class NewNMEASentenceEventArgs : EventArgs
    {
        private NMEASentence sentence;
        /// <summary>
        /// A handler sets this to true to ask for the port to be closed. Parse returns the value to
        /// its caller.
        /// </summary>
        private bool closePort;

        /// <summary>
        /// Create a new object.
        /// </summary>
        public NewNMEASentenceEventArgs(NMEASentence sentence)
        {
            this.sentence = sentence;
            // Defaults to false so the port stays open unless a handler asks otherwise.
            this.closePort = false;
        }

        /// <summary>
        /// Get the parsed sentence.
        /// </summary>
        public NMEASentence Sentence
        {
            get
            {
                return sentence;
            }
        }

        /// <summary>
        /// Set this to true to close the communciation port.
        /// </summary>
        public bool ClosePort
        {
            get
            {
                return closePort;
            }
            set
            {
                closePort = value;
            }
        }

    } // NewNMEASentenceEventArgs

    /// <summary>
    /// Class for parsing NMEA sentences.
    /// </summary>
    public class NMEAParser
    {
        public delegate void NewNMEASentenceEventHandler(object sender, NewNMEASentenceEventArgs e);

        /// <summary>
        /// This event is raised when a new sentence has been parsed.
        /// </summary>
        public event NewNMEASentenceEventHandler NewNMEASentence;

        /// <summary>
        /// fielddata collects the current field's characters, and fieldcounter is its position,
        /// with 0 as the sentence type. sentence is null while no known sentence type is open.
        /// inEncapse is true between '[' and ']'.
        /// </summary>
        private StringBuilder fielddata;
        private int fieldcounter;
        private NMEASentence sentence;
        private bool inEncapse;

        /// <summary>
        /// Create a new object.
        /// </summary>
        public NMEAParser()
        {
            sentence = null;
            fielddata = new StringBuilder();
        }

        /// <summary>
        /// Parse a byte.
        /// </summary>
        /// <param name="c">The byte.</param>
        /// <returns>true of the connection shall be cloed, otherwise false.</returns>
        public bool Parse(char c)
        {
            bool retval = false;

            if (!inEncapse)
            {
                switch (c)
                {
                    // '$' starts a new sentence. It throws away any half-parsed sentence and the
                    // field text collected so far.
                    case '$':
                        {
                            fieldcounter = 0;
                            sentence = null;
                            fielddata = new StringBuilder();
                        }
                        break;

                    // Everything up to the next ']' is appended to the current field without
                    // interpretation, including '$', ',', '*' and '\r'.
                    case '[':
                        {
                            inEncapse = true;
                        }
                        break;

                    case ',':
                        {
                            // The first comma ends the type field. Create returns null for unknown
                            // types, and then every later field of that sentence is ignored.
                            if (fieldcounter == 0)
                            {
                                sentence = NMEASentence.Create(fielddata.ToString());
                            }
                            else if (sentence != null)
                            {
                                sentence.StoreField(fieldcounter, fielddata.ToString());
                            }
                            fielddata = new StringBuilder();
                            ++fieldcounter;
                        }
                        break;

                    // '*' ends the last data field. The characters that follow collect in a fresh
                    // buffer, and on '\r' they are passed to CheckSumCheck. For example,
                    // "$PNLL150,CMD,1*" stores "CMD" as field 1 and "1" as field 2.
                    case '*':
                        {
                            if (sentence != null)
                            {
                                sentence.StoreField(fieldcounter, fielddata.ToString());
                            }
                            fielddata = new StringBuilder();
                            ++fieldcounter;
                        }
                        break;

                    case '\r':
                        {
                            // Finish runs and the event is raised only for a known sentence whose
                            // checksum check passes. With no subscriber the sentence is finished
                            // but not reported, and Parse returns false.
                            if (sentence != null && sentence.CheckSumCheck(fielddata.ToString()))
                            {
                                sentence.Finish();
                                if (NewNMEASentence != null)
                                {
                                    NewNMEASentenceEventArgs a = new NewNMEASentenceEventArgs(sentence);
                                    NewNMEASentence(this, a);
                                    retval = a.ClosePort;
                                }
                            }
                        }
                        break;

                    // Any other character, including '\n', is added to the current field.
                    default:
                        {
                            fielddata.Append(c);
                        }
                        break;
                } // switch (c)
            } // if(!inEncapse)
            else
            {
                // The closing ']' ends the raw section and is not stored itself.
                if (c == ']')
                {
                    inEncapse = false;
                }
                else
                {
                    fielddata.Append(c);
                }
            }
            return retval;
        }

    } // NMEAParser
} // Zenvator.BalloonLogger.LoggerFileLib.NMEA
