/*
 * A validation code tied to a phone number, with its creation time and an error count.
 */
using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class LoginValidateCodeModel
    {
        public string PhoneNumber { get; set;}
        public string ValidateCode { get; set;}
        public int ErrorNumber { get; set;}
        public DateTime CreateTime { get; set;}
    }
}
