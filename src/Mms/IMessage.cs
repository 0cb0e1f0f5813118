/*
 * Defines the message kinds and the contract that every message type implements. The kind values
 * are distinct powers of two, so several can be combined bitwise, and every message must also
 * support cloning.
 */
using System;
using System.Collections.Generic;
using static GARMENIA.WebService;

namespace GARMENIA
{
    /// <summary>
    /// Values 0x1 through 0x10 each set a single bit; for example, Sms plus Mms gives 0x5.
    /// </summary>
    public enum MessageTypes
    {
        /// <summary>
        /// Sms
        /// </summary>
        Sms = 0x1,
        /// <summary>
        /// Unicode Sms
        /// </summary>
        UnicodeSms = 0x2,
        /// <summary>
        /// Mms
        /// </summary>
        Mms = 0x4,
        /// <summary>
        /// Voice
        /// </summary>
        Voice = 0x8,
        /// <summary>
        /// Email
        /// </summary>
        Email = 0x10
    }
    
    public interface IMessage : ICloneable
    {
        int Length { get; }
        string Message { get; set; }
        string MessageType { get; }
        string[] MessageIds { get; set; }
        string Originator { get; set; }
        PacketError PacketError { get; set; }
        List<string> Recipients { get; set; }
        DateTime? SendDate { get; set; }
        string Subject { get; set; }
        TimeSpan? ValidityPeriod { get; set; }
        void Compile();
    }
}
