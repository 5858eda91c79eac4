using System;

namespace NetSDKCS.EventArgObjects
{
}
