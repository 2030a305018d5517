// Stand-in for the Google Analytics v4 Unity plug-in: TransactionHitBuilder, the fluent builder of
// an e-commerce transaction hit. It only holds the values; the GoogleAnalyticsV4 stand-in
// reads them back with the getters.
public class TransactionHitBuilder
{
    private string m_TransactionID = string.Empty;
    private string m_Affiliation = string.Empty;
    private double m_Revenue;
    private double m_Tax;
    private double m_Shipping;
    private string m_CurrencyCode = string.Empty;

    public string GetTransactionID()
    {
        return m_TransactionID;
    }

    public TransactionHitBuilder SetTransactionID(string transactionID)
    {
        if (transactionID != null)
        {
            m_TransactionID = transactionID;
        }
        return this;
    }

    public TransactionHitBuilder SetAffiliation(string affiliation)
    {
        if (affiliation != null)
        {
            m_Affiliation = affiliation;
        }
        return this;
    }

    public double GetRevenue()
    {
        return m_Revenue;
    }

    public TransactionHitBuilder SetRevenue(double revenue)
    {
        m_Revenue = revenue;
        return this;
    }

    public TransactionHitBuilder SetTax(double tax)
    {
        m_Tax = tax;
        return this;
    }

    public TransactionHitBuilder SetShipping(double shipping)
    {
        m_Shipping = shipping;
        return this;
    }

    public string GetCurrencyCode()
    {
        return m_CurrencyCode;
    }

    public TransactionHitBuilder SetCurrencyCode(string currencyCode)
    {
        if (currencyCode != null)
        {
            m_CurrencyCode = currencyCode;
        }
        return this;
    }
}
