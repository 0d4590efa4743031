using System;
using System.Collections.Generic;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;

namespace VallaLio.Solution.LoyaltyApplication.Service.CustomerContext
{
    /// <summary>
    /// A customer: person data, account, the branch office that registered it and the staff member who
    /// enrolled it. Card is its latest active card; VisedAndFiled tells that its signed form was checked and filed.
    /// </summary>
    public class CustomerDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public Guid RegisterById { get; set; }
        public Guid? EnrolledId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public PersonDto Person { get; set; }
        public CardDto Card { get; set; }
        public bool VisedAndFiled { get; set; }
    }

    /// <summary>Registration of a customer: person, first card, branch office, enrolling staff and user account.</summary>
    public class CustomerAddDto
    {
        public PersonDto Person { get; set; }
        public string CardNumber { get; set; }
        public Guid RegisterById { get; set; }
        public Guid? EnrolledId { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class CardDto
    {
        public Guid Id { get; set; }
        public string Number { get; set; }
        public DateTimeOffset ActivatedDate { get; set; }
        public DateTimeOffset? DeactivatedDate { get; set; }
    }

    /// <summary>The staff member who enrolled a customer.</summary>
    public class StaffEnrolledDto
    {
        public Guid Id { get; set; }
        public string UidCode { get; set; }
        public string UidSerie { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class CustomerForMailingDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }

    /// <summary>Movements of a customer's points and the customer's balance (all its movements).</summary>
    public class CustomerMovementsDto
    {
        public Guid CustomerId { get; set; }
        public int Points { get; set; }
        public ICollection<CustomerMovementDto> Movements { get; set; }
    }

    /// <summary>A points movement; OperationType and OperationId name its sale or exchange.</summary>
    public class CustomerMovementDto
    {
        public int Id { get; set; }
        public DateTimeOffset Date { get; set; }
        public int Points { get; set; }
        public string OperationType { get; set; }
        public string OperationId { get; set; }
    }
}
