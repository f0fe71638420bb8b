/*
 * Lists edition states: None comes first and so is the default value 0, then trial, expired trial,
 * licensed, unlimited, expired subscription, SaaS and expired SaaS, each for three tiers.
 */
namespace Editions
{
	internal enum EditionId
	{
		None,
		EnterpriseTrial,
		ProfessionalTrial,
		StandardTrial,
		EnterpriseTrialExpired,
		ProfessionalTrialExpired,
		StandardTrialExpired,
		EnterpriseLicensed,
		ProfessionalLicensed,
		StandardLicensed,
		EnterpriseUnlimited,
		ProfessionalUnlimited,
		StandardUnlimited,
		EnterpriseSubscriptionExpired,
		ProfessionalSubscriptionExpired,
		StandardSubscriptionExpired,
		EnterpriseSaas,
		ProfessionalSaas,
		StandardSaas,
		EnterpriseSaasExpired,
		ProfessionalSaasExpired,
		StandardSaasExpired
	}
}
