using System;

namespace ValvoTec.Model
{
    /// <summary>
    /// A device that tried to auto-register without being known or allowed.
    /// </summary>
    public class UnauthorizedRegisterAttempt
    {
    }
}
