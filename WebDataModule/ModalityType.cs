namespace WebDataModule
{
    public enum ModalityType
    {
        US,
        MG,
        CT,
        RF,
        DX,
        XA,
        ETC
    }
}
