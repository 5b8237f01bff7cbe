2
¡Hola! Soy Lucía, la de la clase de dibujo.20:58
¿Te acuerdas de mí?20:58
* ¡Claro! ¿Qué tal estás?20:59
    3
    Bien, aunque un poco aburrida.21:00
* Dejar en leído21:00
    4
    Vaya, veo que estás ocupado...21:02
-
2
Mira lo que he visto hoy en la playa.21:04
playa.png21:05
* Qué bonita, me encanta el mar.21:06
* foto.png21:06
    Jajaja, ¿ese eres tú?21:07
-
3
Mañana te escribo, me voy a dormir.21:10
new
llamada perdida 09:15
2
Buenos días, te he llamado hace un rato.09:20
¿Quedamos esta tarde en el parque?09:21
* Vale, a las seis.09:22
* No puedo, tengo mucho lío.09:22
    2
    Bueno, otro día será.09:24
-
new
4
Ayer no viniste. Estoy muy enfadada.18:30
* Lo siento mucho, de verdad.18:31
* Dejar en leído18:31
-
block
new
